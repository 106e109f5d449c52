/*
 * Builds a composite of a header (AttributeResolver) and three sections, either from defaults or
 * from a byte array. When parsing, the header is read first and the sections follow as 48-, 216-
 * and 3168-byte slices of the same stream. When using defaults, the sections must exist before the
 * header is built, because the header stores the sum of the sections' WriteReader results.
 * RevertObject gathers the bytes of every MappingAdapter across the three sections and passes
 * them, with the header, to StrategyPublisher.GetException.
 */
using LantaDex.Composer;
using LantaDex.Connections;
using LantaDex.Models;
using LantaDex.Serialization;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Resolver;
using WeldaRex.Pools;
using WeldaRex.Rules;

namespace WeldaRex.Services
{
    public class ClientObserverService
    {
        public AttributeResolver _DecoratorThread;
        public VisitorResolverConsumer iteratorThread;
        public MockPage processThread;
        public FacadeDatabaseComp _InfoThread;
        public IssuerResolverConsumer exceptionThread;

        private IssuerResolverConsumer _RulesThread;

        /// <summary>
        /// Only returns the private field, which is set through PrepareReader and otherwise stays
        /// null.
        /// </summary>
        public IssuerResolverConsumer SetReader()
        {
            return _RulesThread;
        }

        internal void PrepareReader(IssuerResolverConsumer def)
        {
            _RulesThread = def;
        }

        
        /// <summary>
        /// PrintObject must run before SetupObject here, because SetupObject(null) calls AddObject,
        /// which reads the three sections.
        /// </summary>
        public ClientObserverService()
        {
            InvocationVisitorResolver.PopFilter();
            iteratorThread = null;
            processThread = null;
            _InfoThread = null;
            exceptionThread = null;
            FillObject();
            PrintObject(null);
            SetupObject(null);
        }

        /// <summary>
        /// The order is reversed from the default constructor because the header comes first in the
        /// stream. SetupObject with a reader does not call AddObject.
        /// </summary>
        public ClientObserverService(byte[] instance)
        {
            InvocationVisitorResolver.PopFilter();
            iteratorThread = null;
            processThread = null;
            _InfoThread = null;
            exceptionThread = null;
            FillObject();
            MemoryStream _MemoryStream = new MemoryStream(instance);
            BinaryReader _BinaryReader = new BinaryReader(_MemoryStream);
            SetupObject(_BinaryReader);
            PrintObject(_BinaryReader);

        }

        /// <summary>
        /// A null reader builds default sections. Otherwise each ReadBytes takes the next slice,
        /// for example 9 * 24 = 216 bytes for processThread. exceptionThread is built with defaults
        /// in both branches and takes no bytes.
        /// </summary>
        private void PrintObject(BinaryReader spec)
        {
            if (spec == null)
            {
                iteratorThread = new VisitorResolverConsumer();
                processThread = new MockPage();
                _InfoThread = new FacadeDatabaseComp();
                exceptionThread = new IssuerResolverConsumer();
            }
            else
            {
                iteratorThread = new VisitorResolverConsumer(spec.ReadBytes(3 * 16));
                // 27 * 8 also equals 216, and 198 * 16 equals the 3168 bytes passed on the next
                // line.
                processThread = new MockPage(spec.ReadBytes(9 * 24), 27, 8);
                _InfoThread = new FacadeDatabaseComp(spec.ReadBytes(66 * 48), 198, 16);
                exceptionThread = new IssuerResolverConsumer();
            }
        }    

        /// <summary>
        /// With a reader, the header comes straight from the stream through
        /// AttributeResolver.DisableListener. Without one, it is assembled field by field below.
        /// </summary>
        public void SetupObject(BinaryReader key)
        {
            if (key != null)
            {
                _DecoratorThread = AttributeResolver.DisableListener(key);
            }
            else
            {
                
                _DecoratorThread = new AttributeResolver();
                // The four character codes become one UInt32 in the machine's byte order, so no
                // text is stored.
                byte[] lb = new byte[4];
                lb[0] = (byte)('P');
                lb[1] = (byte)('X');
                lb[2] = (byte)('D');
                lb[3] = (byte)('C');
                _DecoratorThread = new AttributeResolver();
                _DecoratorThread._GlobalResolver = BitConverter.ToUInt32(lb, 0);
                _DecoratorThread.InstantiateListener(1);
                _DecoratorThread.m_MappingResolver = 0;

                // Only the first two bytes of FactoryAnnotationModel._ServerVisitor are used.
                _DecoratorThread.ExcludeListener(BitConverter.ToUInt16(FactoryAnnotationModel._ServerVisitor, 0));
                _DecoratorThread.specificationResolver[0] = 1;
                _DecoratorThread.specificationResolver[1] = 0;
                // In the default unchecked context, the cast keeps only the low 16 bits of
                // AddObject's sum: for example, 65536 becomes 0.
                _DecoratorThread.EnableListener((UInt16)AddObject());
            }
        }

        /// <summary>
        /// Needs all three sections to be non-null, and returns the plain sum of their WriteReader
        /// values.
        /// </summary>
        public int AddObject()
        {
            int _returner = 0;

            _returner += iteratorThread.WriteReader() ;
            _returner += processThread.WriteReader();
            _returner += _InfoThread.WriteReader() ;
            return _returner;
        }

        protected void FillObject()
        {
            _DecoratorThread = null;

        }

        /// <summary>
        /// Section bytes are collected first, then handed with the header to
        /// StrategyPublisher.GetException, whose list is returned.
        /// </summary>
        public List<byte> RevertObject()
        {
            List<byte> data = new List<byte>();
            CancelReader(data);

            return StrategyPublisher.GetException(_DecoratorThread, data);
        }

        /// <summary>
        /// Appends in a fixed order: every adapter of iteratorThread, then of processThread, then
        /// of _InfoThread. exceptionThread contributes nothing.
        /// </summary>
        private void CancelReader(List<byte> spec)
        {

            foreach (ObjectThread.MappingAdapter current in iteratorThread.m_InstanceThread)
            {
                spec.AddRange(current.DestroyBroadcaster());
            }
            foreach (ObjectThread.MappingAdapter current2 in processThread.m_InstanceThread)
            {
                spec.AddRange(current2.DestroyBroadcaster());
            }

            foreach (ObjectThread.MappingAdapter current3 in _InfoThread.m_InstanceThread)
            {
                spec.AddRange(current3.DestroyBroadcaster());
            }
        }

        /// <summary>
        /// Prints each section between labelled lines and the header last. All three sections and
        /// the header must be non-null.
        /// </summary>
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167690));

            stringBuilder.AppendLine(iteratorThread.ToString());
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167738));
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167770));
            stringBuilder.AppendLine(processThread.ToString());
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167738));
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167824));
            stringBuilder.AppendLine(_InfoThread.ToString());
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167738));
            stringBuilder.AppendLine(AnnotationAdvisorRule.AwakeSingleton(167880) + _DecoratorThread.ToString());
            return stringBuilder.ToString();
        }
    }
}
