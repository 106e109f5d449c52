using System.Linq;
using System.Text;
using System.IO;
using wq = LantaDex;
using je = WeldaRex.Resolver;
using ne = WeldaRex.Watchers;
using rt = WeldaRex.Maps;
using ik = WeldaRex;
using ht = WeldaRex.Rules;

namespace WeldaRex.Mappers
{
    /// <summary>
    /// One 8-byte value-block entry: the absolute offset and length of its data, plus the loaded
    /// bytes and display text.
    /// </summary>
    public class StubAdvisorMapper
    {
        public uint schemaVisitor;

        public uint m_AttrVisitor;

        public byte[] m_WrapperVisitor;

        public string m_PoolVisitor;

        public string _CreatorVisitor;

        public string dicVisitor;

        public string m_ConnectionVisitor;

        public string m_TestsVisitor;

        public byte[] _ServiceVisitor;
        public string dispatcherVisitor;
        public sbyte m_DescriptorVisitor;

        /// <summary>
        /// Reads only the offset and length; ValVisitorResolver.ManageError loads the data
        /// afterwards.
        /// </summary>
        public static StubAdvisorMapper AwakeError(BinaryReader key)
        {
            StubAdvisorMapper WSToke = new StubAdvisorMapper();

            WSToke.schemaVisitor = key.ReadUInt32();
            WSToke.m_AttrVisitor = key.ReadUInt32();

            return WSToke;
        }

        /// <summary>
        /// Needs m_WrapperVisitor loaded; a null array throws here.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40482) + this.schemaVisitor.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40466) + this.m_AttrVisitor.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40628) + this.m_WrapperVisitor.Length.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            return sb.ToString();
        }

        /// <summary>
        /// The data bytes are shared with the source, not copied. m_TestsVisitor, _ServiceVisitor,
        /// dispatcherVisitor and m_DescriptorVisitor are not copied and keep their constructor
        /// defaults.
        /// </summary>
        public StubAdvisorMapper LoginError()
        {
            StubAdvisorMapper WSToke = new StubAdvisorMapper();
            WSToke.schemaVisitor = this.schemaVisitor;
            WSToke.m_AttrVisitor = this.m_AttrVisitor;
            WSToke.m_WrapperVisitor = this.m_WrapperVisitor;
            WSToke.m_PoolVisitor = this.m_PoolVisitor;
            WSToke._CreatorVisitor = this._CreatorVisitor;
            WSToke.dicVisitor = this.dicVisitor;
            WSToke.m_ConnectionVisitor = this.m_ConnectionVisitor;

            return WSToke;
        }

        public StubAdvisorMapper()
        {
            je.InvocationVisitorResolver.PopFilter();
            m_PoolVisitor = "";
            _CreatorVisitor = "";
            dicVisitor = "";
            // ManageError assigns this same text when the first data byte is 0.
            m_ConnectionVisitor = ht.AnnotationAdvisorRule.AwakeSingleton(34928);
            m_TestsVisitor = "";
            dispatcherVisitor = "";
        }
    }

}
