using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WeldaRex.Mappers;
using WeldaRex.Rules;
using WeldaRex.Services;

namespace WeldaRex.Filters
{
    public class ManagerError : FieldAdvisorRule
    {
        /// <summary>
        /// A record made of a ushort, two bytes, then three sub-records. PrepareRule must write the
        /// fields in the same order that SetRule reads them.
        /// </summary>
        public class TemplateCustomerObject : WeldaRex.Mappers.MessageAdvisorMapper.InterceptorRoleAuth
        {
            public ushort m_AlgoCandidate;
            public static ManagerError.TemplateCustomerObject SetRule(BinaryReader task)
            {
                var b = new ManagerError.TemplateCustomerObject();
                b.m_AlgoCandidate = task.ReadUInt16();
                b.m_GlobalState = task.ReadByte();
                b.m_ServerState = task.ReadByte();
                b.m_MappingState = MessageAdvisorMapper.RequestPublisherConnector.CompareRule(task);
                b._ConfigState = MessageAdvisorMapper.RequestPublisherConnector.CompareRule(task);
                b._SpecificationState = MessageAdvisorMapper.RequestPublisherConnector.CompareRule(task);
                return b;
            }
            public byte[] PrepareRule()
            {
                List<byte> q = new List<byte>();
                q.AddRange(BitConverter.GetBytes(m_AlgoCandidate));
                q.Add(m_GlobalState);
                q.Add(m_ServerState);
                q.AddRange(m_MappingState.PublishRule());
                q.AddRange(_ConfigState.PublishRule());
                q.AddRange(_SpecificationState.PublishRule());
                return q.ToArray();
            }
        }
        public byte tokenError;
        public TemplateCustomerObject[] _UtilsError;


        /// <summary>
        /// The first byte is the record count (0 to 255). Short data throws EndOfStreamException,
        /// while trailing bytes are only logged.
        /// </summary>
        public static ManagerError SelectIterator(byte[] config)
        {
            ManagerError dhf = new ManagerError();
            using (MemoryStream ms = new MemoryStream(config))
            {
                BinaryReader br = new BinaryReader(ms);
                dhf.tokenError = br.ReadByte();
                dhf._UtilsError = new Filters.ManagerError.TemplateCustomerObject[(int)dhf.tokenError];
                for (int i = 0; i < dhf._UtilsError.Length; i++)
                {
                    dhf._UtilsError[i] = Filters.ManagerError.TemplateCustomerObject.SetRule(br);
                }
                if (br.BaseStream.Position != br.BaseStream.Length)
                {
                    Console.WriteLine("Remains:" + br.BaseStream.Position);
                    Console.WriteLine("Length:" + br.BaseStream.Length);
                }
            }
            return dhf;
        }
        public List<byte> WriteBroadcaster()
        {
            List<byte> q = new List<byte>();
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                // The count is refreshed from the array and stored in one byte. The loop is
                // bounded by that byte, so beyond 255 records only Length mod 256 of them are
                // written.
                tokenError = (byte)_UtilsError.Length;
                bw.Write(tokenError);
                for (int i = 0; i < tokenError; i++)
                {
                    bw.Write(_UtilsError[i].PrepareRule());
                }
                q.AddRange(ms.ToArray());
            }
            return q;
        }

        /// <summary>
        /// Turns comma-separated names into the OR of their flag values. For example, names worth
        /// 0x01 and 0x04 give 0x05. Null or blank input gives 0. An unknown or empty item, as in
        /// "A,,B", throws.
        /// </summary>
        public static ushort StopIterator(string last, Dictionary<ushort, string> reg)
        {
            if (last is null || last.Trim().Length == 0) return 0;
            var ted = last.Split(',');
            var se = PrototypeObserverService.RunSerializer(reg);
            ushort t = 0;
            foreach (var item in ted)
            {
                string fe = item.Trim();
                if (!se.ContainsKey(fe)) throw new Exception("far:" + fe);
                uint en = se[fe];
                t = (ushort)(t | en);
            }
            return t;
        }
        /// <summary>
        /// Lists, in dictionary order, every name whose key shares any bit with the value. With
        /// keys 1:A, 2:B, 4:C, the value 5 gives "A,C". Bits with no key are dropped, and 0 gives
        /// an empty string.
        /// </summary>
        public static string ConcatIterator(ushort idx_setup, Dictionary<ushort, string> token)
        {
            StringBuilder sb = new StringBuilder();
            if (token.Count == 0)
            {
                // The hex is padded to four digits, so 5 gives "Unknown (0x0005".
                return $"Unknown (0x{idx_setup.ToString("X2").PadLeft(4, '0')}";
            }

            foreach (var item in token)
            {
                if ((item.Key & idx_setup) > 0)
                {
                    if (sb.Length > 0) sb.Append(",");
                    sb.Append(item.Value);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the count byte as it was last read or written, which can differ from the current
        /// array length.
        /// </summary>
        public int CreateBroadcaster() => tokenError;
    }
}
