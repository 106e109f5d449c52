using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using wq = LantaDex;
using mb = WeldaRex.Mappers;
using ir = WeldaRex.Maps;
using ik = WeldaRex;
using je = WeldaRex.Resolver;
using wi = WeldaRex.Services;
using ht = WeldaRex.Rules;

namespace LantaDex.Stubs
{
    /// <summary>
    /// Table block: a 4-byte header, one 4-byte entry per item, then the item data, using 16-bit
    /// offsets and lengths.
    /// </summary>
    public class FacadeVisitor
    {
        public ushort m_ManagerVisitor;

        public byte _TokenVisitor;

        public byte _UtilsVisitor;

        public List<wi.ConfigurationObserverService> _MethodVisitor;

        /// <summary>
        /// Offsets are sought from the start of the stream, so the stream must begin with this
        /// block. Unlike ValVisitorResolver, there is no placeholder marker; every entry is read.
        /// </summary>
        public static FacadeVisitor IncludeError(BinaryReader v)
        {
            FacadeVisitor WSToke = new FacadeVisitor();
            WSToke.m_ManagerVisitor = v.ReadUInt16();
            WSToke._TokenVisitor = v.ReadByte();
            WSToke._UtilsVisitor = v.ReadByte();
            WSToke._MethodVisitor = new List<wi.ConfigurationObserverService>();
            for (int ji = 0; ji < WSToke._TokenVisitor; ji++)
            {
                WSToke._MethodVisitor.Add(wi.ConfigurationObserverService.DisableError(v));
            }


            foreach (wi.ConfigurationObserverService Enum_UserStatus in WSToke._MethodVisitor)
            {
                v.BaseStream.Seek(Enum_UserStatus.m_ExpressionVisitor, SeekOrigin.Begin);
                byte[] TaskInfoVisitor = v.ReadBytes(Enum_UserStatus._RegVisitor);
                // A short read at end of stream becomes an exception instead of truncated data.
                if (!(Enum_UserStatus._RegVisitor == TaskInfoVisitor.Length))
                {
                    throw new Exception(
                        ht.AnnotationAdvisorRule.AwakeSingleton(40644) +
                        Enum_UserStatus._RegVisitor.ToString() +
                        ht.AnnotationAdvisorRule.AwakeSingleton(4034) +
                        TaskInfoVisitor.Length.ToString());
                }
                Enum_UserStatus._ModelVisitor = TaskInfoVisitor;
            }

            return WSToke;
        }

        /// <summary>
        /// A null item list becomes an empty list in the copy.
        /// </summary>
        public FacadeVisitor CloneError()
        {
            FacadeVisitor WSToke = new FacadeVisitor();
            WSToke.m_ManagerVisitor = this.m_ManagerVisitor;
            WSToke._TokenVisitor = this._TokenVisitor;
            WSToke._UtilsVisitor = this._UtilsVisitor;
            WSToke._MethodVisitor = new List<wi.ConfigurationObserverService>();
            if (this._MethodVisitor != null)
            {
                foreach (wi.ConfigurationObserverService service in this._MethodVisitor)
                {
                    WSToke._MethodVisitor.Add(service.GetError());
                }
            }

            return WSToke;
        }

        /// <summary>
        /// Serializes the block and overwrites the header fields and each item's offset and length.
        /// Every item needs non-null data. Identical data is written again for each item, with no
        /// sharing as in ValVisitorResolver.MapError.
        /// </summary>
        public byte[] ResolveError()
        {
            this.m_ManagerVisitor = 0x1;
            this._UtilsVisitor = 0xff;
            _TokenVisitor = (byte)(_MethodVisitor == null ? 0 : _MethodVisitor.Count);

            List<byte> RowVisitor = new List<byte>();
            RowVisitor.AddRange(BitConverter.GetBytes(this.m_ManagerVisitor));
            RowVisitor.Add(_TokenVisitor);
            RowVisitor.Add(_UtilsVisitor);

            if (_MethodVisitor == null)
                return RowVisitor.ToArray();

            ushort checkdepth;
            for (int ji = 0; ji < this._MethodVisitor.Count; ji++)
            {
                // Lengths and offsets are 16-bit, so each item and the whole block must stay
                // within 65535 bytes or the casts and sums wrap.
                this._MethodVisitor[ji]._RegVisitor = (ushort)this._MethodVisitor[ji]._ModelVisitor.Length;
            }

            // Example: items of 3 and 5 bytes put data at 4 + 2*4 = 12, give offsets 12 and 15,
            // and make a 20-byte block.
            checkdepth = (ushort)(RowVisitor.Count + this._MethodVisitor.Count * (2 * 2));

            for (int ji = 0; ji < this._MethodVisitor.Count; ji++)
            {
                this._MethodVisitor[ji].m_ExpressionVisitor = checkdepth;
                checkdepth += this._MethodVisitor[ji]._RegVisitor;
            }

            for (int ji = 0; ji < this._MethodVisitor.Count; ji++)
            {
                RowVisitor.AddRange(BitConverter.GetBytes(this._MethodVisitor[ji].m_ExpressionVisitor));
                RowVisitor.AddRange(BitConverter.GetBytes(this._MethodVisitor[ji]._RegVisitor));
            }

            for (int ji = 0; ji < this._MethodVisitor.Count; ji++)
            {
                RowVisitor.AddRange(this._MethodVisitor[ji]._ModelVisitor);
            }

            return RowVisitor.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40558) + this.m_ManagerVisitor.ToString())
                .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40710) + this._TokenVisitor.ToString())
                .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            
            // Items are listed only when this static switch is on.
            if (mb.InterceptorAdvisorMapper._InterpreterVisitor)
            {
                foreach (wi.ConfigurationObserverService Enum_UserStatus in this._MethodVisitor)
                {
                    sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(35706))
                        .Append(Enum_UserStatus.ToString());
                }
            }

            return sb.ToString();
        }

        public FacadeVisitor()
        {
            je.InvocationVisitorResolver.PopFilter();
        }
    }
}
