/*
 * Holds one six-byte record: a 32-bit value followed by two single bytes. ForgotProcess reads the
 * record from a stream, and DisableProcess writes the fields back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using LantaDex.Processing;
using LantaDex.Stubs;

namespace LantaDex.Models
{
    public class ErrorSerializer
    {
        #region --> Consts <--
        #endregion

        #region --> Fields <--
        public uint m_SerializerSerializer;
        public byte publisherSerializer;
        public byte _PageSerializer;
        #endregion
        #region --> Ctor <--
        public ErrorSerializer()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }
        #endregion

        #region --> Technical Methods <--
        /// <summary>
        /// Consumes exactly six bytes from the reader's current position. BinaryReader reads the
        /// 32-bit value little-endian and throws if the stream ends early.
        /// </summary>
        public static ErrorSerializer ForgotProcess(BinaryReader ident)
        {
            ErrorSerializer result= new ErrorSerializer();
            result.m_SerializerSerializer = ident.ReadUInt32();
            result.publisherSerializer = ident.ReadByte();
            result._PageSerializer = ident.ReadByte();
            return result;
        }
        /// <summary>
        /// Writes the 32-bit value with BitConverter, which uses the host's byte order, then the
        /// two bytes, six bytes in all.
        /// </summary>
        public byte[] DisableProcess()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(m_SerializerSerializer));
            bytes.Add(publisherSerializer);
            bytes.Add(_PageSerializer);
            return bytes.ToArray();
        }
        #endregion
    }
}
