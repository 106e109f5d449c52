/*
 * Holds one seven-byte record made of a 32-bit flag word and three single-byte fields. ToString
 * renders it as one labelled line, with the second and third bytes in two-digit hex and the flag
 * word as a 32-digit binary string.
 */
using System;
using System.Linq;
using System.Text;
using WeldaRex.Resolver;

namespace LantaDex.Models
{
    public class RecordSerializer
    {
        /// <summary>
        /// Bit field: ToString prints it most significant bit first, padded to 32 digits, so bit 0
        /// is the rightmost character.
        /// </summary>
        public uint codeSerializer;
        public byte proxySerializer;
        public byte invocationSerializer;
        public byte _ExporterSerializer; //录入序号 256件事

        public RecordSerializer()
        {
            InvocationVisitorResolver.PopFilter();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("线程:").Append(proxySerializer);
            builder.Append(" 录入:").Append(invocationSerializer.ToString("x2"));
            builder.Append(" 序号:").Append(_ExporterSerializer.ToString("x2"));
            builder.Append(" 发生数:").Append(Convert.ToString(codeSerializer, 2).PadLeft(32, '0'));
            return builder.ToString();
        }
    }
}
