using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using ik = WeldaRex;
using nq = LantaDex;
using je = WeldaRex.Resolver;
using uo = WeldaRex.Watchers;
using ir = WeldaRex.Maps;
using bo = LantaDex.Wrappers;
using pm = WeldaRex.Mappers;
using yw = LantaDex.Stubs;
using cp = LantaDex.Objects;
using wi = WeldaRex.Services;
using ht = WeldaRex.Rules;

namespace LantaDex.Adapter
{
    /// <summary>
    /// Package layout: a 4-byte header, one 8-byte section entry per section, then the section
    /// data. It holds two lookup tables (m_EventVisitor, itemVisitor), value blocks, per-producer
    /// data and raw identifier blocks. CreateError rebuilds the section table from these
    /// collections.
    /// </summary>
    public class ExporterErrorAdapter
    {
        public ushort _ImporterVisitor;

        /// <summary>
        /// Section count. CreateError computes it from the collections, not from
        /// queueVisitor.Count.
        /// </summary>
        public byte _ClientVisitor;

        public byte m_ParamVisitor;

        public List<uo.ConfigurationVisitor> queueVisitor;

        public yw.FacadeVisitor m_EventVisitor;

        public je.ValVisitorResolver itemVisitor;

        public List<je.ValVisitorResolver> _ValueVisitor;

        public List<cp.MockCustomerObject> m_ProducerVisitor;

        public List<byte[]> identifierVisitor;

        /// <summary>
        /// Reads only the header and the section table. Section data, both tables and the producers
        /// are left unset. A count of 0 gives an empty table.
        /// </summary>
        public static ExporterErrorAdapter CancelError(BinaryReader i)
        {
            ExporterErrorAdapter WSToke = new ExporterErrorAdapter();
            WSToke._ImporterVisitor = i.ReadUInt16();
            WSToke._ClientVisitor = i.ReadByte();
            WSToke.m_ParamVisitor = i.ReadByte();

            WSToke.queueVisitor = new List<uo.ConfigurationVisitor>();
            for (int ji = 0; ji < WSToke._ClientVisitor; ji++)
            {
                uo.ConfigurationVisitor P3_Key = uo.ConfigurationVisitor.RevertDatabase(i);
                WSToke.queueVisitor.Add(P3_Key);
            }

            return WSToke;
        }

        /// <summary>
        /// Adds one empty identifier block per producer, but only when none exist yet, so a second
        /// call adds nothing.
        /// </summary>
        public void SetError()
        {
            if (identifierVisitor.Count > 0)
                return;

            for (int ji = 0; ji < m_ProducerVisitor.Count; ji++)
            {
                identifierVisitor.Add(new byte[] { });
            }
        }

        /// <summary>
        /// Returns the serialized size plus 16 bytes. Serializing runs CreateError, so this call
        /// also rebuilds the section list and offsets in place.
        /// </summary>
        public long PrepareError()
        {
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            System.IO.BinaryWriter writer = new System.IO.BinaryWriter(memoryStream);
            PatchError(writer);

            long cm = memoryStream.Length + 2 * 8;
            writer.Close();
            memoryStream.Close();

            return cm;
        }

        /// <summary>
        /// Tables, value blocks and producers are cloned. The section list is the same instance as
        /// the source's, and the identifier byte arrays are shared. CreateError assigns a new
        /// section list, so rewriting the copy leaves the source's list as it was.
        /// </summary>
        public ExporterErrorAdapter SortError()
        {
            ExporterErrorAdapter WSToke      = new ExporterErrorAdapter();
            WSToke._ImporterVisitor          = this._ImporterVisitor;
            WSToke._ClientVisitor            = this._ClientVisitor;
            WSToke.m_ParamVisitor            = this.m_ParamVisitor;
            WSToke.queueVisitor              = this.queueVisitor;
            WSToke.m_EventVisitor            = this.m_EventVisitor  == null ? null : this.m_EventVisitor.CloneError();
            WSToke.itemVisitor               = this.itemVisitor  == null ? null : this.itemVisitor.ForgotError();

            WSToke._ValueVisitor = new List<je.ValVisitorResolver>();
            foreach (je.ValVisitorResolver i in this._ValueVisitor)
            {
                WSToke._ValueVisitor.Add(i.ForgotError());
            }

            WSToke.m_ProducerVisitor = new List<nq.Objects.MockCustomerObject>();
            foreach (cp.MockCustomerObject cm in this.m_ProducerVisitor)
            {
                WSToke.m_ProducerVisitor.Add(cm.QueryError());
            }

            WSToke.identifierVisitor = new List<byte[]>();
            foreach (byte[] usermod in this.identifierVisitor)
            {
                WSToke.identifierVisitor.Add(usermod);
            }

            return WSToke;
        }

        /// <summary>
        /// Drops table entries that no producer references and renumbers the references to match.
        /// Kind 0 references index m_EventVisitor._MethodVisitor and positive kinds index
        /// itemVisitor._InterceptorVisitor. A negative index means no reference and is left alone.
        /// </summary>
        public void WriteError()
        {
            if (m_ProducerVisitor == null || m_ProducerVisitor.Count == 0)
            {
                if (this.m_EventVisitor != null && this.m_EventVisitor._MethodVisitor != null)
                    this.m_EventVisitor._MethodVisitor.Clear();
                if (this.itemVisitor != null && this.itemVisitor._InterceptorVisitor != null)
                    this.itemVisitor._InterceptorVisitor.Clear();

                return;
            }

            // One old-to-new index map per table. New indices follow first use: references 5, 2,
            // 5, 7 become 0, 1, 0, 2.
            Dictionary<sbyte, sbyte> PatternPair_One = new Dictionary<sbyte, sbyte>();
            Dictionary<sbyte, sbyte> PatternPair_Two = new Dictionary<sbyte, sbyte>();
            sbyte oldalg_req = -1;
            sbyte newalg_req = -1;

            // These locals hide the fields of the same name. They collect the kept entries in
            // new-index order.
            List<wi.ConfigurationObserverService> m_ParamVisitor       = new List<wi.ConfigurationObserverService>();
            List<pm.StubAdvisorMapper> queueVisitor = new List<pm.StubAdvisorMapper>();

            foreach (cp.MockCustomerObject i in m_ProducerVisitor)
            {
                if (i.taskVisitor == null)
                    continue;

                foreach (bo.ReponseVisitor algoVisitor in i.taskVisitor)
                {
                    if (algoVisitor.m_RequestVisitor < 0)
                        continue;

                    if (algoVisitor.m_AlgoVisitor == 0)
                    {
                        if (!PatternPair_One.ContainsKey(algoVisitor.m_RequestVisitor))
                        {
                            oldalg_req++;
                            PatternPair_One[algoVisitor.m_RequestVisitor] = oldalg_req;
                            // The lookup uses the old index, so the tables must not be replaced
                            // before this pass ends. Any kind 0 reference requires m_EventVisitor
                            // to be set.
                            m_ParamVisitor.Add(m_EventVisitor._MethodVisitor[algoVisitor.m_RequestVisitor]);
                        }
                    }
                    else if (algoVisitor.m_AlgoVisitor > 0)
                    {
                        if (!PatternPair_Two.ContainsKey(algoVisitor.m_RequestVisitor))
                        {
                            newalg_req++;
                            PatternPair_Two[algoVisitor.m_RequestVisitor] = newalg_req;
                            queueVisitor.Add(itemVisitor._InterceptorVisitor[algoVisitor.m_RequestVisitor]);
                        }
                    }
                }
            }

            // The kept entries are the same objects, not copies.
            if (m_EventVisitor != null)
                m_EventVisitor._MethodVisitor = m_ParamVisitor;
            if (itemVisitor != null)
                itemVisitor._InterceptorVisitor = queueVisitor;

            // Indices are rewritten only after both maps are complete and the tables are replaced.
            // The skip rules must match the first pass, or a lookup here finds no key.
            foreach (cp.MockCustomerObject i in m_ProducerVisitor)
            {
                if (i.taskVisitor == null)
                    continue;

                foreach (bo.ReponseVisitor algoVisitor in i.taskVisitor)
                {
                    if (algoVisitor.m_RequestVisitor < 0)
                        continue;
                    if (algoVisitor.m_AlgoVisitor == 0)
                    {
                        algoVisitor.m_RequestVisitor = PatternPair_One[algoVisitor.m_RequestVisitor];
                        algoVisitor.RateError();
                    }
                    else if (algoVisitor.m_AlgoVisitor > 0)
                    {
                        algoVisitor.m_RequestVisitor = PatternPair_Two[algoVisitor.m_RequestVisitor];
                        algoVisitor.RateError();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the header and the section list. Section ids are 20+n for producers, 10+n for
        /// value blocks, 1 and 2 for the two tables, and 30+n for identifier blocks. Data is laid
        /// out in this list order.
        /// </summary>
        private void CreateError()
        {
            this._ImporterVisitor = 0x1;
            this.m_ParamVisitor = 0xff;
            this._ClientVisitor = 0;
            this.queueVisitor = new List<uo.ConfigurationVisitor>();

            if (m_EventVisitor != null)
                this._ClientVisitor++;
            if (itemVisitor != null)
                this._ClientVisitor++;

            // Example: both tables, 3 value blocks, 3 producers and 3 identifier blocks give 2 +
            // 3*2 + 3 = 11. The byte casts wrap above 255.
            this._ClientVisitor += (byte)Math.Min(m_ProducerVisitor.Count, 10);
            this._ClientVisitor += (byte)Math.Min(_ValueVisitor.Count, 10);
            this._ClientVisitor += (byte)Math.Min(identifierVisitor.Count, 10);

            for (int ji=0;ji<m_ProducerVisitor.Count; ji++)
            {
                // Capping each kind at ten keeps its ids within a band of ten, so 20+n never
                // reaches the identifier ids starting at 30.
                if (ji > 9)
                    break;

                cp.MockCustomerObject i = m_ProducerVisitor[ji];
                uo.ConfigurationVisitor WSToke = new uo.ConfigurationVisitor();
                WSToke.prototypeVisitor = (byte)(20 + ji);
                WSToke.m_ExporterVisitor = i.RemoveError();
                WSToke.proxyVisitor = (uint)WSToke.m_ExporterVisitor.Length;

                this.queueVisitor.Add(WSToke);
            }

            for (int ji = 0; ji < _ValueVisitor.Count; ji++)
            {
                if (ji > 9)
                    break;

                je.ValVisitorResolver i = _ValueVisitor[ji];
                uo.ConfigurationVisitor P_7 = new uo.ConfigurationVisitor();
                P_7.prototypeVisitor = (byte)(10 + ji);
                P_7.m_ExporterVisitor = i.MapError();
                P_7.proxyVisitor = (uint)P_7.m_ExporterVisitor.Length;

                this.queueVisitor.Add(P_7);
            }

            if (m_EventVisitor != null)
            {
                uo.ConfigurationVisitor P_8 = new uo.ConfigurationVisitor();
                P_8.prototypeVisitor = 0x1;
                P_8.m_ExporterVisitor = this.m_EventVisitor.ResolveError();
                P_8.proxyVisitor = (uint)P_8.m_ExporterVisitor.Length;

                this.queueVisitor.Add(P_8);
            }

            if (itemVisitor != null)
            {
                uo.ConfigurationVisitor P_9 = new uo.ConfigurationVisitor();
                P_9.prototypeVisitor = 0x2;
                P_9.m_ExporterVisitor = itemVisitor.MapError();
                P_9.proxyVisitor = (uint)P_9.m_ExporterVisitor.Length;

                this.queueVisitor.Add(P_9);
            }

            for (int ji = 0; ji < identifierVisitor.Count; ji++)
            {
                if (ji > 9)
                    break;

                uo.ConfigurationVisitor P_10 = new uo.ConfigurationVisitor();
                P_10.prototypeVisitor = (byte)(30 + ji);
                P_10.m_ExporterVisitor = identifierVisitor[ji];
                if (P_10.m_ExporterVisitor == null) P_10.m_ExporterVisitor = new byte[] { };
                P_10.proxyVisitor = (uint)P_10.m_ExporterVisitor.Length;

                this.queueVisitor.Add(P_10);
            }

            // Data starts after the 4-byte header and one 8-byte entry per section. With 3
            // sections it starts at 28, and sizes 10 and 5 give offsets 28, 38 and 43. Offsets
            // count from the start of the package.
            uint num = (uint)(2 * 2 + this.queueVisitor.Count * 8);

            for (int ji = 0; ji < queueVisitor.Count; ji++)
            {
                uo.ConfigurationVisitor WSToke = queueVisitor[ji];
                // Only the low three bytes of the size are stored (BitConverter is little-endian
                // here), so a section must stay below 16,777,216 bytes.
                byte[] AuthenticationVisitor = BitConverter.GetBytes(WSToke.proxyVisitor);
                WSToke.writerVisitor = AuthenticationVisitor[0];
                WSToke._RecordVisitor = AuthenticationVisitor[1];
                WSToke.m_CodeVisitor = AuthenticationVisitor[2];
                WSToke._InvocationVisitor = num;
                num += WSToke.proxyVisitor;
            }
        }

        /// <summary>
        /// Writes the header, then all section entries, then all data in the same order. The
        /// offsets from CreateError assume exactly this order. BinaryWriter writes byte arrays with
        /// no length prefix.
        /// </summary>
        public void PatchError(BinaryWriter setup)
        {
            CreateError();

            setup.Write(_ImporterVisitor);
            setup.Write(_ClientVisitor);
            setup.Write(m_ParamVisitor);

            for (int ji = 0; ji < queueVisitor.Count; ji++)
            {
                uo.ConfigurationVisitor WSToke = queueVisitor[ji];

                setup.Write(WSToke.prototypeVisitor);
                setup.Write(WSToke.writerVisitor);
                setup.Write(WSToke._RecordVisitor);
                setup.Write(WSToke.m_CodeVisitor);
                setup.Write(WSToke._InvocationVisitor);
            }

            for (int ji = 0; ji < queueVisitor.Count; ji++)
            {
                uo.ConfigurationVisitor WSToke = queueVisitor[ji];

                setup.Write(WSToke.m_ExporterVisitor);
            }
        }

        public int VerifyError(int def_Position)
        {
            return PopError(def_Position, true);
        }

        public int CustomizeError(int endparam)
        {
            return PopError(endparam, false);
        }

        /// <summary>
        /// Searches producers in order and returns classVisitor of the first reference matching
        /// both kind and index. Returns -1 when there are no producers or no match. excludevisitor
        /// selects kind 0; otherwise kind 128 is used.
        /// </summary>
        public int PopError(int task_size, bool excludevisitor)
        {
            if (m_ProducerVisitor == null)
                return -1;
            byte ActivationDescriptor = excludevisitor ? (byte)0 : (byte)(2 * 2 * 2 * 2 * 2 * 2 * 2);
            foreach (cp.MockCustomerObject i in m_ProducerVisitor)
            {
                if (i.taskVisitor == null)
                    continue;
                foreach (bo.ReponseVisitor algoVisitor in i.taskVisitor)
                {
                    if (algoVisitor.m_AlgoVisitor == ActivationDescriptor && algoVisitor.m_RequestVisitor == task_size)
                    { return algoVisitor.classVisitor; }
                }
            }
            return -1;
        }

        /// <summary>
        /// Describes item-table entry res using the first producer that references it with a
        /// nonzero kind; the text includes that producer's position. On a match the text is also
        /// stored in token.m_PoolVisitor. Without a match, m_PoolVisitor keeps its value and only
        /// the returned text carries res.
        /// </summary>
        public string DeleteError(int res, pm.StubAdvisorMapper token)
        {
            for (int ji = 0; ji < m_ProducerVisitor.Count; ji++)
            {
                cp.MockCustomerObject i = m_ProducerVisitor[ji];
                foreach (bo.ReponseVisitor algoVisitor in i.taskVisitor)
                {
                    if (algoVisitor.m_AlgoVisitor == 0)
                        continue;
                    if (algoVisitor.m_RequestVisitor != res)
                        continue;
                    string obj = ir.ComparatorListenerMap.VisitDatabase(algoVisitor.classVisitor);
                    StringBuilder sb = new StringBuilder();
                    sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(34360));
                    sb.Append(ji.ToString())
                        .Append(ht.AnnotationAdvisorRule.AwakeSingleton(40502))
                        .Append(obj)
                        .Append(ht.AnnotationAdvisorRule.AwakeSingleton(34394));
                    token._CreatorVisitor = obj;
                    token.m_PoolVisitor = sb.ToString();
                    token.dicVisitor = ht.AnnotationAdvisorRule.AwakeSingleton(40508);
                    return token.m_PoolVisitor;
                }
            }
            token._CreatorVisitor = ht.AnnotationAdvisorRule.AwakeSingleton(40522);
            token.dicVisitor = ht.AnnotationAdvisorRule.AwakeSingleton(40508);
            return ht.AnnotationAdvisorRule.AwakeSingleton(40540) + res.ToString() + ht.AnnotationAdvisorRule.AwakeSingleton(34394);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40558))
                .Append(this._ImporterVisitor)
                .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
            sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40580))
                .Append(this._ClientVisitor)
                .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));

            for (int ji = 0; ji < queueVisitor.Count; ji++)
            {
                sb.Append(ht.AnnotationAdvisorRule.AwakeSingleton(40618))
                    .Append(ht.AnnotationAdvisorRule.AwakeSingleton(36150));
                sb.Append(queueVisitor[ji]
                        .ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Both tables and the section list stay null until read or assigned. The other three
        /// collections start empty.
        /// </summary>
        public ExporterErrorAdapter()
        {
            je.InvocationVisitorResolver.PopFilter();
            _ValueVisitor = new List<je.ValVisitorResolver>();
            m_ProducerVisitor = new List<cp.MockCustomerObject>();
            identifierVisitor = new List<byte[]>();
        }
    }
}
