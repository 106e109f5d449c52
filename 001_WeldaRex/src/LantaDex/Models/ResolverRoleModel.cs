/*
 * Wraps a single VisitorRoleModel and converts it to and from its 39-byte serialized form. The
 * byte-array constructor reads the record from the start of the array and ignores any bytes after
 * the first 39. MoveReader writes the record back through StartReader, logs two messages fetched
 * by AwakeSingleton and prints the length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.Common;
using WeldaRex.Mappers;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace LantaDex.Models
{
    public class ResolverRoleModel
    {
        private WeldaRex.LogBinMsg _PropertyThread;
        private VisitorRoleModel m_PolicyThread;

        public ResolverRoleModel()
        {
            InvocationVisitorResolver.PopFilter();
            _PropertyThread = WeldaRex.LogBinMsg.getLog();

            m_PolicyThread = new VisitorRoleModel();
        }

        /// <summary>
        /// A null array makes the MemoryStream constructor throw ArgumentNullException. An array
        /// shorter than 39 bytes makes a read in ReadReader throw or leaves the append slot short.
        /// </summary>
        public ResolverRoleModel(byte[] param)
        {
            InvocationVisitorResolver.PopFilter();
            _PropertyThread = WeldaRex.LogBinMsg.getLog();

            ResetReader();

            MemoryStream stream = new MemoryStream(param);
            BinaryReader config = new BinaryReader(stream);

            m_PolicyThread = VisitorRoleModel.ReadReader(config);

        }

        private void ResetReader()
        {
            m_PolicyThread = null;
        }

        /// <summary>
        /// Requires m_PolicyThread to be set, as both constructors do. Returns 39 bytes unless the
        /// record's append slot was read short.
        /// </summary>
        public byte[] MoveReader()
        {
            List<byte> b = new List<byte>();

            b.AddRange(m_PolicyThread.StartReader());

            _PropertyThread.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168682));

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168790) + b.Count);
            _PropertyThread.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(168790) + b.Count);

            return b.ToArray();

        }

    }
}
