using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using wq = LantaDex;
using ne = WeldaRex.Watchers;
using iv = WeldaRex.Mappers.InterceptorAdvisorMapper;
using mb = WeldaRex.Mappers;
using ik = WeldaRex;
using ht = WeldaRex.Rules;

namespace WeldaRex.Resolver
{
    /// <summary>
    /// Value block: a 4-byte header, one 8-byte entry per item, then the item data.
    /// </summary>
    public class ValVisitorResolver
    {
        public ushort initializerVisitor;

        public byte m_TokenizerVisitor;

        public byte m_AuthenticationVisitor;

        public List<mb.StubAdvisorMapper> _InterceptorVisitor;

        public bool stubVisitor;

        public string _RepositoryVisitor;

        public ValVisitorResolver()
        {
            InvocationVisitorResolver.PopFilter();
            stubVisitor = false;
            _RepositoryVisitor = "";
            _InterceptorVisitor = new List<mb.StubAdvisorMapper>();
        }

        /// <summary>
        /// Offsets are sought from the start of the stream, so the reader must wrap a stream that
        /// begins with this block. On return, the position is at the end of the last item's data,
        /// not after the table.
        /// </summary>
        public static ValVisitorResolver ManageError(BinaryReader v)
        {
            ValVisitorResolver i = new ValVisitorResolver();
            i.initializerVisitor = v.ReadUInt16();
            i.m_TokenizerVisitor = v.ReadByte();
            i.m_AuthenticationVisitor = v.ReadByte();
            // Header 65535 with count 255 marks a block without a table; nothing more is read.
            if (i.initializerVisitor == 65535 && i.m_TokenizerVisitor == 255)
            {
                return i;
            }
            else
            {
                for (int ji = 0; ji < i.m_TokenizerVisitor; ji++)
                {
                    i._InterceptorVisitor.Add(mb.StubAdvisorMapper.AwakeError(v));
                }

                int lx = 0;

                foreach (mb.StubAdvisorMapper DatabaseDesignerVisitor in i._InterceptorVisitor)
                {
                    v.BaseStream.Seek(DatabaseDesignerVisitor.schemaVisitor, SeekOrigin.Begin);
                    byte[] _TreeNodeVisitor = v.ReadBytes((int)DatabaseDesignerVisitor.m_AttrVisitor);
                    // ReadBytes returns fewer bytes at end of stream instead of throwing, so a
                    // short read becomes an exception here.
                    if (!((long)DatabaseDesignerVisitor.m_AttrVisitor == _TreeNodeVisitor.Length))
                    {
                        throw new Exception(
                            ht.AnnotationAdvisorRule.AwakeSingleton(40644) +
                            DatabaseDesignerVisitor.m_AttrVisitor.ToString() +
                            ht.AnnotationAdvisorRule.AwakeSingleton(4034) +
                            _TreeNodeVisitor.Length.ToString());
                    }
                    DatabaseDesignerVisitor.m_WrapperVisitor = _TreeNodeVisitor;
                    // A first data byte of 1 or 0 selects the connection text; any other value
                    // keeps the constructor default.
                    if (_TreeNodeVisitor != null && _TreeNodeVisitor.Length != 0)
                    {
                        if (_TreeNodeVisitor[0] == 1)
                            DatabaseDesignerVisitor.m_ConnectionVisitor = ht.AnnotationAdvisorRule.AwakeSingleton(38364);
                        else if (_TreeNodeVisitor[0] == 0)
                            DatabaseDesignerVisitor.m_ConnectionVisitor = ht.AnnotationAdvisorRule.AwakeSingleton(34928);
                    }
                    if (_TreeNodeVisitor.Length != 0)
                        lx++;
                }

                // Set when ten or more items have data; empty items do not count.
                if (lx >= 10)
                    i.stubVisitor = true;
                return i;
            }
        }

        /// <summary>
        /// Serializes the block and stores identical item data only once. Items with null or empty
        /// data get length 0 and no data. It also overwrites the header fields and each item's
        /// offset and length.
        /// </summary>
        public byte[] MapError()
        {
            Dictionary<string, int> PatternPair_One   = new Dictionary<string, int>();
            Dictionary<int, int> PatternPair_Two = new Dictionary<int, int>();

            List<byte[]> _NodeVisitor = new List<byte[]>();
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                for (int ji = 0; ji < _InterceptorVisitor.Count; ji++)
                {
                    byte[] request = _InterceptorVisitor[ji].m_WrapperVisitor;
                    if (request == null || request.Length == 0)
                    {
                        continue;
                    }
                    // Content identity is decided by the MD5 digest. The first item with a given
                    // digest owns the bytes, and later items map to its index.
                    string model_Name = BitConverter.ToString(md5.ComputeHash(request));
                    if (PatternPair_One.ContainsKey(model_Name))
                    {
                        int queueVisitor = PatternPair_One[model_Name];
                        PatternPair_Two[ji] = queueVisitor;
                    }
                    else
                    {
                        _NodeVisitor.Add(request);
                        PatternPair_Two[ji] = ji;
                        PatternPair_One[model_Name] = ji;
                    }
                }
            }

            this.initializerVisitor = 0x1;
            this.m_TokenizerVisitor = (byte)(_InterceptorVisitor == null ? 0 : _InterceptorVisitor.Count);
            this.m_AuthenticationVisitor = 0xff;

            List<byte> CommitVisitor = new List<byte>();
            CommitVisitor.AddRange(BitConverter.GetBytes(this.initializerVisitor));
            CommitVisitor.Add(this.m_TokenizerVisitor);
            CommitVisitor.Add(this.m_AuthenticationVisitor);

            if (_InterceptorVisitor == null)
                return CommitVisitor.ToArray();

            for (int ji = 0; ji < _InterceptorVisitor.Count; ji++)
            {
                if (_InterceptorVisitor[ji].m_WrapperVisitor == null)
                {
                    _InterceptorVisitor[ji].m_AttrVisitor = 0;
                    continue;
                }

                if (PatternPair_Two.ContainsKey(ji))
                {
                    int request = PatternPair_Two[ji];
                    if (request != ji)
                    {
                        // A duplicate takes no space, so the offsets that follow stay contiguous
                        // with the stored data.
                        _InterceptorVisitor[ji].m_AttrVisitor = (uint)0;
                        continue;
                    }
                }

                _InterceptorVisitor[ji].m_AttrVisitor = (uint)_InterceptorVisitor[ji].m_WrapperVisitor.Length;
            }

            // Example: items A (10 bytes), B (6) and a copy of A put data at 4 + 3*8 = 28. A sits
            // at 28 and B at 38, the copy's entry repeats A's 28/10, and the block is 44 bytes.
            uint WSToke = (uint)(CommitVisitor.Count + this._InterceptorVisitor.Count * (2 * 2 * 2));

            for (int ji = 0; ji < _InterceptorVisitor.Count; ji++)
            {
                _InterceptorVisitor[ji].schemaVisitor = WSToke;
                WSToke += _InterceptorVisitor[ji].m_AttrVisitor;
            }

            for (int ji = 0; ji < _InterceptorVisitor.Count; ji++)
            {
                int idx = ji;
                if (PatternPair_Two.ContainsKey(ji))
                {
                    idx = PatternPair_Two[ji];
                }
                // A duplicate's entry is written with the owner's offset and length, while its own
                // object keeps length 0.
                CommitVisitor.AddRange(BitConverter.GetBytes(_InterceptorVisitor[idx].schemaVisitor));
                CommitVisitor.AddRange(BitConverter.GetBytes(_InterceptorVisitor[idx].m_AttrVisitor));
            }

            foreach (byte[] usermod in _NodeVisitor)
            {
                CommitVisitor.AddRange(usermod);
            }

            return CommitVisitor.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40558))
                .Append(this.initializerVisitor)
                .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40680))
                .Append(this.m_TokenizerVisitor)
                .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            
            // A placeholder block shows only its header.
            if (this.initializerVisitor == 65535 && this.m_TokenizerVisitor == 255)
            {
                return sb.ToString();
            }
            
            // Items are listed only when this static switch is on, and each item needs its data
            // loaded.
            if (iv._InterpreterVisitor)
            {
                for (int ji = 0; ji < this._InterceptorVisitor.Count; ji++)
                {
                    sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40618))
                        .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
                    sb.Append(this._InterceptorVisitor[ji]
                        .ToString());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Items are copied, but their data arrays stay shared with the source.
        /// </summary>
        public ValVisitorResolver ForgotError()
        {
            ValVisitorResolver WSToke = new ValVisitorResolver();
            WSToke.initializerVisitor = this.initializerVisitor;
            WSToke.m_AuthenticationVisitor = this.m_AuthenticationVisitor;
            WSToke.m_TokenizerVisitor = this.m_TokenizerVisitor;
            
            WSToke._InterceptorVisitor = new List<mb.StubAdvisorMapper>();
            WSToke.stubVisitor = this.stubVisitor;
            WSToke._RepositoryVisitor = this._RepositoryVisitor;

            foreach (mb.StubAdvisorMapper DatabaseDesignerVisitor in this._InterceptorVisitor)
            {
                WSToke._InterceptorVisitor.Add(DatabaseDesignerVisitor.LoginError());
            }

            return WSToke;
        }
    }
}
