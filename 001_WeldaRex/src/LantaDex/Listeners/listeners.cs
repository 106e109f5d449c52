/*
 * Small record types, each read from a BinaryReader as one or two bytes. Each reader consumes its
 * bytes in a fixed order, so callers must invoke them in the order the stream lays them out.
 * InstanceConsumerListener splits one byte into three bit fields, and ParserConsumerListener and
 * MethodSerializer embed that byte before or after a plain byte.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace LantaDex.Listeners
{

    public class InstanceConsumerListener
    {
        /// <summary>
        /// The bit masks are built from binary strings: "0111" is bits 0–2, "1100000" is bits 5–6,
        /// and "10000000" is bit 7. Bits 3–4 are covered by none of them.
        /// </summary>
        public static byte m_StubSerializer = Convert.ToByte(@"0111", 2);
        public static byte m_RepositorySerializer = Convert.ToByte(@"1100000", 2);
        public static byte _ExpressionSerializer = Convert.ToByte(@"10000000", 2);
        public byte m_RegSerializer;
        public byte modelSerializer;
        public byte m_MessageSerializer;
        public byte m_ProccesorSerializer;
        #region extensions
        /// <summary>
        /// Rebuilds a byte from the three fields using the shared masks. Bits 3–4 of the raw byte
        /// are not reproduced, so a raw 0b00011111 round-trips as 0b00000111.
        /// </summary>
        public byte CallInfo()
        {
            return (byte)((modelSerializer & m_StubSerializer) | ((m_MessageSerializer << 5) & m_RepositorySerializer) | ((m_ProccesorSerializer << 7) & _ExpressionSerializer));
        }

        /// <summary>
        /// Keeps the raw byte in m_RegSerializer and splits it. For example, 0b11100101 gives
        /// modelSerializer 5, m_MessageSerializer 3 and m_ProccesorSerializer 1.
        /// </summary>
        public static InstanceConsumerListener VisitInfo(BinaryReader res)
        {
            InstanceConsumerListener consumerlistener = new InstanceConsumerListener();
            consumerlistener.m_RegSerializer = res.ReadByte();
            consumerlistener.modelSerializer = (byte)(consumerlistener.m_RegSerializer & m_StubSerializer);
            consumerlistener.m_MessageSerializer = (byte)((consumerlistener.m_RegSerializer & m_RepositorySerializer) >> 5);
            consumerlistener.m_ProccesorSerializer = (byte)((consumerlistener.m_RegSerializer & _ExpressionSerializer) >> 7);
            return consumerlistener;
        }
        #endregion
    }
}

namespace WeldaRex.Mappers
{
    public class ModelAdvisorMapper
    {
        public byte _FacadeSerializer;
        public byte _ManagerSerializer;
        #region extensions
        /// <summary>
        /// Reads two plain bytes, in order.
        /// </summary>
        public static ModelAdvisorMapper NewInfo(BinaryReader res)
        {
            ModelAdvisorMapper consumerlistener = new ModelAdvisorMapper();
            consumerlistener._FacadeSerializer = res.ReadByte();
            consumerlistener._ManagerSerializer = res.ReadByte();
            return consumerlistener;
        }
        #endregion
    }
}

namespace LantaDex.Listeners
{
    public class ParserConsumerListener
    {
        public InstanceConsumerListener m_TokenSerializer;
        public byte m_UtilsSerializer;
        #region extensions
        /// <summary>
        /// Reads the packed byte first, then one plain byte.
        /// </summary>
        public static ParserConsumerListener PostInfo(BinaryReader first)
        {
            ParserConsumerListener consumerlistener = new ParserConsumerListener();
            consumerlistener.m_TokenSerializer = InstanceConsumerListener.VisitInfo(first);
            consumerlistener.m_UtilsSerializer = first.ReadByte();
            return consumerlistener;
        }
        #endregion
    }
}

namespace WeldaRex.Resolver
{
    public class MethodSerializer
    {
        public byte m_ReponseSerializer;
        public LantaDex.Listeners.InstanceConsumerListener registrySerializer;
        #region extensions
        /// <summary>
        /// Reads in the opposite order from ParserConsumerListener: a plain byte first, then the
        /// packed byte.
        /// </summary>
        public static MethodSerializer RunInfo(BinaryReader task)
        {
            MethodSerializer runtransaction = new MethodSerializer();
            runtransaction.m_ReponseSerializer = task.ReadByte();
            runtransaction.registrySerializer = LantaDex.Listeners.InstanceConsumerListener.VisitInfo(task);
            return runtransaction;
        }
        #endregion
    }
}


namespace LantaDex.Stubs
{
    public class InfoAnnotationStub
    {
        public byte m_ContextSerializer;
        public byte _ClassSerializer;
        #region extensions
        /// <summary>
        /// Reads two plain bytes, in order.
        /// </summary>
        public static InfoAnnotationStub SelectInfo(BinaryReader def)
        {
            InfoAnnotationStub infoannotation = new InfoAnnotationStub();
            infoannotation.m_ContextSerializer = def.ReadByte();
            infoannotation._ClassSerializer = def.ReadByte();
            return infoannotation;
        }
        #endregion
    }
}
