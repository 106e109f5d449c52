/*
 * Reads and writes a binary block made of eight slot bytes, one count byte and then a run of
 * seven-byte RecordSerializer entries, and turns them into thread and event names. Each slot byte
 * marks in bit 7 whether the slot is used and holds a thread index in its low five bits. Index
 * 0x1f names "时间轴线程". ListInfo and WriteBroadcaster use the same field order. The naming methods
 * look indexes up in the MappingThreadWrapper's m_ConsumerAdvisor and fall back to "线程" plus the
 * index. Record bytes are bit masks: proxySerializer picks slots and codeSerializer picks ids
 * named through publisherAdvisor.
 */
using LantaDex.Models;
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Utilities;

namespace LantaDex.Stubs
{
    public class ProcessAnnotationStub : FieldAdvisorRule
    {
        /// <summary>
        /// Slot n is bit n of a record's proxySerializer. Bits 5 and 6 are extracted in some
        /// methods but never change a result.
        /// </summary>
        public byte[] m_ConfigurationSerializer;
        public byte prototypeSerializer; //rows
        public RecordSerializer[] _WriterSerializer;

        public ProcessAnnotationStub()
        {
            InvocationVisitorResolver.PopFilter();
            m_ConfigurationSerializer = new byte[8];
            prototypeSerializer = 0;
            _WriterSerializer = new RecordSerializer[0];
        }

        /// <summary>
        /// The count byte is stored but not used to bound the loop, so every remaining group of
        /// seven bytes becomes a record. For example, 23 bytes gives 9 header bytes and two
        /// records. A trailing partial record makes ReadUInt32 or ReadByte throw
        /// EndOfStreamException.
        /// </summary>
        public static ProcessAnnotationStub ListInfo(byte[] i)
        {
            ProcessAnnotationStub ret = new ProcessAnnotationStub();
            List<RecordSerializer> list = new List<RecordSerializer>();
            using (MemoryStream stream = new MemoryStream(i))
            {
                BinaryReader reader = new BinaryReader(stream);
                ret.m_ConfigurationSerializer = reader.ReadBytes(8);
                ret.prototypeSerializer = reader.ReadByte();

                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    RecordSerializer m = new RecordSerializer();
                    m.codeSerializer = reader.ReadUInt32();
                    m.proxySerializer = reader.ReadByte();
                    m.invocationSerializer = reader.ReadByte();
                    m._ExporterSerializer = reader.ReadByte();
                    list.Add(m);
                }
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    Console.WriteLine("ProcessAnnotation Position:" + reader.BaseStream.Position);
                    Console.WriteLine("ProcessAnnotation Length:" + reader.BaseStream.Length);
                }

            }
            ret._WriterSerializer = list.ToArray();
            return ret;
        }
        /// <summary>
        /// Drops every record whose _ExporterSerializer appears in ident and then resets the count
        /// to the new length. An empty ident returns at once and leaves both untouched.
        /// </summary>
        public void PushInfo(List<byte> ident)
        {
            if (ident.Count == 0) return;
            List<RecordSerializer> list = new List<RecordSerializer>();
            foreach (RecordSerializer m in _WriterSerializer)
            {
                if (ident.Contains(m._ExporterSerializer)) continue;
                list.Add(m);
            }
            _WriterSerializer = list.ToArray();
            prototypeSerializer = (byte)(_WriterSerializer != null ? _WriterSerializer.Length : 0);
        }
        /// <summary>
        /// Serialising and then reparsing yields a separate object with its own byte array and
        /// record instances.
        /// </summary>
        public ProcessAnnotationStub InstantiateInfo()
        {
            ProcessAnnotationStub ret = ListInfo(WriteBroadcaster().ToArray());
            return ret;
        }
        /// <summary>
        /// With a non-empty wrapper, this keeps all names, or only those whose key RemoveThread
        /// accepts when _ConfigAdvisor is set. A null or empty wrapper gives 32 default names,
        /// "线程0" to "线程31", plus "时间轴线程".
        /// </summary>
        public static List<string> TestInfo(MappingThreadWrapper i)
        {
            List<string> list = new List<string>();
            if (i != null && i.m_ConsumerAdvisor.Count > 0)
            {
                if (i._ConfigAdvisor != null)
                {
                    foreach (var m in i.m_ConsumerAdvisor)
                        if (i.RemoveThread(m.Key)) list.Add(m.Value);
                }
                else
                {
                    list.AddRange(i.m_ConsumerAdvisor.Values);
                }
            }
            else
            {
                for (int n = 0; n <= 31; n++) list.Add("线程" + n);
                list.Add("时间轴线程");
            }
            // List.Remove drops only the first matching entry, in every branch.
            list.Remove("即将创建：");

            return list;
        }

        /// <summary>
        /// Returns the thread index of each enabled slot in slot order, keeping duplicates. For
        /// example, 0x83 gives 3, while 0x03 is skipped because bit 7 is clear.
        /// </summary>
        public List<int> FlushInfo()
        {
            List<int> list = new List<int>();
            foreach (byte m in m_ConfigurationSerializer)
            {
                byte v = (byte)(m >> 7);
                byte idx = (byte)(m & 0x1f);
                if (v == 0) continue;

                list.Add((int)idx);
            }

            return list;
        }
        /// <summary>
        /// Reversing the binary text makes arr[n] equal to bit n of idxivk. For example, 0x06 gives
        /// "110", reversed to "011", which selects slots 1 and 2. A byte has at most eight digits,
        /// so n stays inside the eight slots.
        /// </summary>
        public string ReadInfo(MappingThreadWrapper ident, byte idxivk)
        {
            char[] arr = Convert.ToString(idxivk, 2).ToCharArray();
            Array.Reverse(arr);
            List<string> list = new List<string>();
            for (int n = 0; n < arr.Length; n++)
            {
                if (arr[n] != '1') continue;
                byte b = m_ConfigurationSerializer[n];
                byte v = (byte)(b >> 7);
                byte idx = (byte)(b & 0x1f);
                if (v == 0) continue;
                if (ident.m_ConsumerAdvisor.ContainsKey(idx))
                {
                    list.Add(ident.m_ConsumerAdvisor[idx]);
                }
                else
                {
                    if (idx == 0x1f) list.Add("时间轴线程");
                    else list.Add("线程" + idx);
                }
            }
            return PrototypeObserverService.NewSerializer(list);
        }

        /// <summary>
        /// Inverse of ReadInfo. It splits cont into names, maps each name to an index through the
        /// inverted m_ConsumerAdvisor, or through the "时间轴线程" and "线程N" fallbacks. It then sets the
        /// bit of the first enabled slot holding that index. For example, "线程3" with slot 2 equal
        /// to 0x83 sets bit 2, so ret is 4. An unknown name throws. A name matching no enabled slot
        /// adds nothing, and only an all-zero result throws.
        /// </summary>
        public byte StartInfo(MappingThreadWrapper res, string cont)
        {
            List<string> vrf = PrototypeObserverService.SelectSerializer(cont);
            Dictionary<string, byte> dic = PrototypeObserverService.PostSerializer(res.m_ConsumerAdvisor);
            byte ret = 0;
            foreach (string m in vrf)
            {
                byte idx = 0;
                if (dic.ContainsKey(m))
                {
                    idx = dic[m];
                }
                else
                {
                    if (m.Equals("时间轴线程")) idx = 0x1f;
                    else if (m.StartsWith("线程")) idx = Convert.ToByte(m.Replace("线程", ""));
                    else throw new Exception("这是干什么?系统数据异常:" + cont);
                }

                for (int n = 0; n < m_ConfigurationSerializer.Length; n++)
                {
                    byte b = m_ConfigurationSerializer[n];
                    byte v = (byte)(b >> 7);
                    if (v == 0) continue;
                    byte idx2 = (byte)(b & 0x1f);
                    if (idx == idx2)
                    {
                        // n is below 8 here, so 2^n fits in a byte.
                        ret |= (byte)Math.Pow(2, n);

                        break;
                    }
                }
            }
            if (ret == 0) throw new Exception("这是干什么?系统数据异常:" + cont);
            return ret;
        }

        /// <summary>
        /// Names every enabled slot in slot order, using the same fallback naming as ReadInfo.
        /// </summary>
        public List<string> EnableInfo(MappingThreadWrapper v)
        {
            List<string> list = new List<string>();
            for (int n = 0; n < m_ConfigurationSerializer.Length; n++)
            {
                byte b = m_ConfigurationSerializer[n];
                byte s1 = (byte)(b >> 7);
                byte s2 = (byte)(b >> 6 & 0x1);
                byte s3 = (byte)(b >> 5 & 0x1);
                byte idx = (byte)(b & 0x1f);

                if (s1 == 0) continue;
                if (v.m_ConsumerAdvisor.ContainsKey(idx))
                {
                    list.Add(v.m_ConsumerAdvisor[idx]);
                }
                else
                {
                    if (idx == 0x1f) list.Add("时间轴线程");
                    else list.Add("线程" + idx);
                }
            }
            return list;
        }

        /// <summary>
        /// The first row summarises the configured slots and fills only "事件录入" and "线程使用". Each
        /// record then adds a row with its event, the names of its selected slots, its thread and
        /// its decoded flag word.
        /// </summary>
        public ImporterObserverService InterruptInfo(MappingThreadWrapper first)
        {
            ImporterObserverService ret = new ImporterObserverService();
            ret._BaseSerializer = new string[] { "事件录入", "所在线程" };
            ret.refSerializer = new string[] { "线程使用", "发生数" };


            Dictionary<string, string> m;


            m = new Dictionary<string, string>();
            m["事件录入"] = "配置线程";
            m["线程使用"] = PrototypeObserverService.NewSerializer(EnableInfo(first));
            ret._SystemSerializer.Add(m);

            foreach (RecordSerializer recordInfo in _WriterSerializer)
            {
                m = new Dictionary<string, string>();
                m["事件录入"] = first.Event(recordInfo._ExporterSerializer);
                m["线程使用"] = ReadInfo(first, recordInfo.proxySerializer);
                m["所在线程"] = first.MapThread(recordInfo.invocationSerializer);
                m["发生数"] = CalculateInfo(recordInfo.codeSerializer, first.publisherAdvisor);
                ret._SystemSerializer.Add(m);
            }
            return ret;
        }
        /// <summary>
        /// Inverse of CalculateInfo. Each trimmed line must be a known name, otherwise this throws,
        /// and an empty line is no exception to that. The name's id becomes a '1' at arr[id], and
        /// the array is then reversed so that parsing it in base 2 treats index as bit number. For
        /// example, ids 0 and 3 end as "…1001", which is 9.
        /// </summary>
        public static uint CheckInfo(string ident, Dictionary<byte, string> counter)
        {
            string[] strArray = ident.Split('\n');
            Dictionary<string, byte> dic = PrototypeObserverService.PostSerializer(counter);
            char[] arr = Convert.ToString(0, 2).PadLeft(32, '0').ToCharArray();
            foreach (string m in strArray)
            {
                string value = m.Trim();
                if (!dic.ContainsKey(value)) throw new Exception("这是干什么的:" + value);
                byte id = dic[value];

                arr[id] = '1';
            }


            Array.Reverse(arr);

            return Convert.ToUInt32(new string(arr), 2);
        }
        /// <summary>
        /// Walks the bits from low to high. Known ids add their name on a new line. An unknown bit
        /// adds its 1-based position, preceded by "请注意: " if text already exists. For example, 9
        /// with only id 0 named "A" gives "A请注意: 4", and 0 gives an empty string.
        /// </summary>
        public static string CalculateInfo(uint instance_amount, Dictionary<byte, string> pol)
        {
            char[] arr = Convert.ToString(instance_amount, 2).PadLeft(32, '0').ToCharArray();
            Array.Reverse(arr);


            StringBuilder builder = new StringBuilder();

            for (int n = 0; n < arr.Length; n++)
            {
                if (arr[n] == '0') continue;
                byte id = (byte)n;


                if (pol.ContainsKey(id))
                {
                    if (builder.Length > 0) builder.Append(Environment.NewLine);

                    builder.Append(pol[id]);
                }
                else
                {
                    if (builder.Length > 0) builder.Append("请注意: ");

                    builder.Append(n + 1);
                }
            }

            return builder.ToString();
        }
        /// <summary>
        /// Refreshes the count first and then writes the fields in the order ListInfo reads them.
        /// BinaryWriter stores the uint little-endian. The slot array must stay eight bytes long,
        /// or reparsing shifts every later field.
        /// </summary>
        public List<byte> WriteBroadcaster()
        {
            List<byte> list = new List<byte>();
            prototypeSerializer = (byte)(_WriterSerializer != null ? _WriterSerializer.Length : 0);

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(m_ConfigurationSerializer);
                writer.Write(prototypeSerializer);
                if (_WriterSerializer != null)
                    foreach (RecordSerializer m in _WriterSerializer)
                    {
                        writer.Write(m.codeSerializer);
                        writer.Write(m.proxySerializer);
                        writer.Write(m.invocationSerializer);
                        writer.Write(m._ExporterSerializer);
                    }
                list.AddRange(stream.ToArray());
            }

            return list;
        }
        /// <summary>
        /// Returns one entry per slot, with "" for disabled slots. Unlike the other naming methods,
        /// it accepts a null res and then always uses the fallback names.
        /// </summary>
        public string[] InsertInfo(MappingThreadWrapper res)
        {
            string[] ret = new string[m_ConfigurationSerializer.Length];

            try
            {
                for (int n = 0; n < m_ConfigurationSerializer.Length; n++)
                {
                    byte b = m_ConfigurationSerializer[n];
                    byte v = (byte)(b >> 7);
                    byte s2 = (byte)(b >> 6 & 0x1);
                    byte s3 = (byte)(b >> 5 & 0x1);
                    byte idx = (byte)(b & 0x1f);
                    if (v != 1)
                    {
                        ret[n] = "";
                        continue;
                    }

                    if (res != null && res.m_ConsumerAdvisor.ContainsKey(idx))
                    {
                        ret[n] = res.m_ConsumerAdvisor[idx];
                    }
                    else
                    {
                        if (idx == 0x1f) ret[n] = "时间轴线程";
                        else ret[n] = "线程" + idx;
                    }
                }
            }
            catch (Exception e) { throw e; }
            return ret;
        }
        /// <summary>
        /// Builds the same per-record fields as InterruptInfo in a DataTable with a 1-based
        /// sequence column, but without the slot summary row.
        /// </summary>
        public DataTable ViewInfo(MappingThreadWrapper i)
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("序号", typeof(int));
            ret.Columns.Add("事件录入");
            ret.Columns.Add("线程使用");
            ret.Columns.Add("所在线程");
            ret.Columns.Add("发生数");
            int n = 0;
            foreach (RecordSerializer m in _WriterSerializer)
            {
                n++;
                DataRow row = ret.NewRow();
                row["序号"] = n;
                row["事件录入"] = i.Event(m._ExporterSerializer);
                row["线程使用"] = ReadInfo(i, m.proxySerializer);
                row["所在线程"] = i.MapThread(m.invocationSerializer);
                row["发生数"] = CalculateInfo(m.codeSerializer, i.publisherAdvisor);
                ret.Rows.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// Returns the stored count as last set by ListInfo, PushInfo or WriteBroadcaster, which
        /// may differ from the array length if records were assigned directly.
        /// </summary>
        public int CreateBroadcaster()
        {
            return prototypeSerializer;
        }
    }
}
