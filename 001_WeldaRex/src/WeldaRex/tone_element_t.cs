using System.Linq;
using System.Text;
using System.IO;
using je = WeldaRex.Resolver;
using ht = WeldaRex.Rules;

namespace WeldaRex
{
    /// <summary>
    /// One 4-byte entry of a FacadeVisitor table: a 16-bit offset and a 16-bit length, plus the
    /// loaded bytes.
    /// </summary>
    public class tone_element_t
    {
        public ushort _offset;

        public ushort _size;

        public byte[] _data;

        public string comment;

        public sbyte _ProccesorVisitor;

        /// <summary>
        /// Reads only the offset and length; FacadeVisitor.IncludeError loads the data.
        /// </summary>
        public static tone_element_t read(BinaryReader param)
        {
            tone_element_t WSToke = new tone_element_t();
            WSToke._offset = param.ReadUInt16();
            WSToke._size = param.ReadUInt16();

            return WSToke;
        }

        /// <summary>
        /// _data is shared, not copied. _ProccesorVisitor is not copied and stays 0.
        /// </summary>
        public tone_element_t copy()
        {
            tone_element_t WSToke = new tone_element_t();
            WSToke._offset = this._offset;
            WSToke._size = this._size;
            WSToke._data = this._data;
            WSToke.comment = this.comment;

            return WSToke;
        }

        /// <summary>
        /// Throws when _data has not been loaded.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40482) + _offset.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(5332));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40466) + _size.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40628) + _data.Length.ToString()).Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            return sb.ToString();
        }

        public tone_element_t()
        {
            je.InvocationVisitorResolver.PopFilter();
            comment = "";
        }

    }
}
