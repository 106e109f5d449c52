/*
 * Holds seven VisitorRoleModel role records followed by a 39-byte reserved block, and converts
 * them to and from one flat byte layout. The byte-array constructor reads the records in field
 * order through a single BinaryReader, and each VisitorRoleModel.ReadReader call consumes 39
 * bytes. FlushReader writes the records back in the same order. With full-size records the block
 * is 7 × 39 + 39 = 312 bytes. The read order and the write order must match, or every later record
 * shifts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LantaDex.Models;
using WeldaRex.Common;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace LantaDex.Authentication
{
    public class ServiceRoleAuth
    {
        /// <summary>
        /// Object returned by LogBinMsg.getLog; FlushReader passes the size line to its log method.
        /// </summary>
        private WeldaRex.LogBinMsg _ConfigurationThread;
        public VisitorRoleModel _PrototypeThread;    // Push to TWS
        public VisitorRoleModel m_WriterThread;    // Push from TWS
        public VisitorRoleModel _RecordThread;    // Select to TWS
        public VisitorRoleModel codeThread;    // Select from TWS
        public VisitorRoleModel proxyThread;    // Recv out my role
        public VisitorRoleModel invocationThread;    // Recv out other role
        public VisitorRoleModel exporterThread;    // Reject my role
        public byte[] _ImporterThread;       // 39 byte    // Reserved

        public ServiceRoleAuth()
        {
            InvocationVisitorResolver.PopFilter();
            _ConfigurationThread = WeldaRex.LogBinMsg.getLog();
            _ImporterThread = new byte[39];

            _PrototypeThread = new VisitorRoleModel();
            m_WriterThread = new VisitorRoleModel();

            _RecordThread = new VisitorRoleModel();
            codeThread = new VisitorRoleModel();

            proxyThread = new VisitorRoleModel();
            invocationThread = new VisitorRoleModel();
            exporterThread = new VisitorRoleModel();

            for (int i = 0; i < _ImporterThread.Length; i++)
                _ImporterThread[i] = 0;

        }

        /// <summary>
        /// Expects at least 312 bytes. If the array ends inside a record, a ReadByte call in
        /// ReadReader throws EndOfStreamException. A short tail leaves _ImporterThread shorter than
        /// 39 bytes, and FlushReader then emits fewer bytes.
        /// </summary>
        public ServiceRoleAuth(byte[] config)
        {
            InvocationVisitorResolver.PopFilter();
            _ConfigurationThread = WeldaRex.LogBinMsg.getLog();
            _ImporterThread = new byte[39];

            TestReader();

            // One reader is shared by all eight reads, so each read starts where the previous one
            // stopped.
            MemoryStream stream = new MemoryStream(config);
            BinaryReader target = new BinaryReader(stream);

            _PrototypeThread = VisitorRoleModel.ReadReader(target);
            m_WriterThread = VisitorRoleModel.ReadReader(target);

            _RecordThread = VisitorRoleModel.ReadReader(target);
            codeThread = VisitorRoleModel.ReadReader(target);

            proxyThread = VisitorRoleModel.ReadReader(target);
            invocationThread = VisitorRoleModel.ReadReader(target);
            exporterThread = VisitorRoleModel.ReadReader(target);

            _ImporterThread = target.ReadBytes(39);
        }

        private void TestReader()
        {
            _PrototypeThread = null;
            m_WriterThread = null;

            _RecordThread = null;
            codeThread = null;

            proxyThread = null;
            invocationThread = null;
            exporterThread = null;

            _ImporterThread = null;
        }

        /// <summary>
        /// Concatenates the seven records' StartReader output and then the reserved bytes, in the
        /// order the constructor reads them. Every field must be non-null, as both public
        /// constructors leave them. The result is 312 bytes when all parts have full length, and
        /// that count is printed and logged after a message fetched by AwakeSingleton.
        /// </summary>
        internal byte[] FlushReader()
        {
            List<byte> d = new List<byte>();

            d.AddRange(_PrototypeThread.StartReader());
            d.AddRange(m_WriterThread.StartReader());

            d.AddRange(_RecordThread.StartReader());
            d.AddRange(codeThread.StartReader());

            d.AddRange(proxyThread.StartReader());
            d.AddRange(invocationThread.StartReader());
            d.AddRange(exporterThread.StartReader());
            d.AddRange(_ImporterThread);

            Console.WriteLine(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(169088) + d.Count);
            _ConfigurationThread.log(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(169088) + d.Count);

            return d.ToArray();
        }


    }
}
