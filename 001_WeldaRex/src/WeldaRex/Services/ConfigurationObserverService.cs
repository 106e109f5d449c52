using System.Linq;
using System.Text;
using System.IO;
using mb = WeldaRex.Mappers;
using je = WeldaRex.Resolver;
using ht = WeldaRex.Rules;

namespace WeldaRex.Services
{
    /// <summary>
    /// One 4-byte entry of a FacadeVisitor table: a 16-bit offset and a 16-bit length, plus the
    /// loaded bytes.
    /// </summary>
    public class ConfigurationObserverService
    {
        public ushort m_ExpressionVisitor;

        public ushort _RegVisitor;

        public byte[] _ModelVisitor;

        public string m_MessageVisitor;

        public sbyte _ProccesorVisitor;

        /// <summary>
        /// Reads only the offset and length; FacadeVisitor.IncludeError loads the data.
        /// </summary>
        public static ConfigurationObserverService DisableError(BinaryReader param)
        {
            ConfigurationObserverService WSToke = new ConfigurationObserverService();
            WSToke.m_ExpressionVisitor = param.ReadUInt16();
            WSToke._RegVisitor = param.ReadUInt16();

            return WSToke;
        }

        /// <summary>
        /// _ModelVisitor is shared, not copied. _ProccesorVisitor is not copied and stays 0.
        /// </summary>
        public ConfigurationObserverService GetError()
        {
            ConfigurationObserverService WSToke = new ConfigurationObserverService();
            WSToke.m_ExpressionVisitor = this.m_ExpressionVisitor;
            WSToke._RegVisitor = this._RegVisitor;
            WSToke._ModelVisitor = this._ModelVisitor;
            WSToke.m_MessageVisitor = this.m_MessageVisitor;

            return WSToke;
        }

        /// <summary>
        /// Throws when _ModelVisitor has not been loaded.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40482) + m_ExpressionVisitor.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(5332));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40466) + _RegVisitor.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40628) + _ModelVisitor.Length.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            return sb.ToString();
        }

        public ConfigurationObserverService()
        {
            je.InvocationVisitorResolver.PopFilter();
            m_MessageVisitor = "";
        }

    }
}
