/*
 * Holds a 3-byte raw prefix, an ErrorAdvisorRule block and a DicPageDeSerializer block. They are
 * read in that order from one array and written back in that order by RestartObject. With defaults
 * the output is 3 + 3 + 2112 = 2118 bytes, and RestartObject both prints and logs that length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LantaDex.Serialization;
using WeldaRex.Resolver;

namespace WeldaRex.Rules
{
    public class SerializerThread
    {
        LogBinMsg _PublisherThread;

        public byte[] _PageThread;
        public  ErrorAdvisorRule m_ThreadThread;
        public DicPageDeSerializer annotationThread;

        public SerializerThread()
        {
            InvocationVisitorResolver.PopFilter();
            _PublisherThread = LogBinMsg.getLog();
            _PageThread = new byte[3];
            _PageThread = new byte[3];
            m_ThreadThread = new ErrorAdvisorRule();
            annotationThread = new DicPageDeSerializer();

        }

        /// <summary>
        /// OrderObject clears the fields first, then each read advances the same reader. A key
        /// shorter than 6 bytes makes ValidateObject throw, while a short tail only shortens the
        /// DicPageDeSerializer arrays.
        /// </summary>
        public SerializerThread(byte[] key)
        {
            InvocationVisitorResolver.PopFilter();
            _PublisherThread = LogBinMsg.getLog();
            _PageThread = new byte[3];
            OrderObject();
            MemoryStream ms = new MemoryStream(key);
            BinaryReader bw = new BinaryReader(ms);
            _PageThread = bw.ReadBytes(3);
            m_ThreadThread = ErrorAdvisorRule.ValidateObject(bw);
            annotationThread = DicPageDeSerializer.FindObject(bw);
        }

        private void OrderObject()
        {
            _PageThread = null;
            m_ThreadThread = null;
            annotationThread = null;
        }




        /// <summary>
        /// All three fields must be non-null. _PageThread is written without checking its length,
        /// so a prefix that was read short stays short.
        /// </summary>
        public byte[] RestartObject()
        {
            List<byte> data = new List<byte>();
            data.AddRange(_PageThread);
            data.AddRange(m_ThreadThread.ConnectObject());
            data.AddRange(annotationThread.RegisterObject());
            Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(167514) + data.Count.ToString());
            _PublisherThread.log(AnnotationAdvisorRule.AwakeSingleton(167514) + data.Count.ToString());
            return data.ToArray();
        }
    }
}
