/*
 * Converts a list of fixed-size 14-byte device records between a byte buffer, an in-memory array,
 * and two tabular forms. StopInfo parses a buffer whose first byte is the record count, with each
 * record decoded by BaseConsumerListener.InvokeInfo. WriteBroadcaster produces the same layout
 * from DefineInfo, so the two round-trip. ConcatInfo filters the array in place by the record's
 * first byte. InitInfo and AssetInfo turn each record into display strings through a
 * MappingThreadWrapper. All of these methods share the single _AlgoSerializer array, which the
 * constructor sets to empty rather than null so they can run before any parse.
 */
using LantaDex.Listeners;
using LantaDex.Wrappers;
using WeldaRex.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace LantaDex.Composer
{

    /// <summary>
    /// Holds one parsed record per device. Most members read or replace the _AlgoSerializer array.
    /// </summary>
    public class IndexerSerializer : WeldaRex.Rules.FieldAdvisorRule
    {
        /// <summary>
        /// The array is replaced wholesale by StopInfo and ConcatInfo rather than edited in place,
        /// so references taken earlier keep the old contents.
        /// </summary>
        public BaseConsumerListener[] _AlgoSerializer;
        #region extensions

        /// <summary>
        /// Builds a new instance from a serialized buffer. The layout is one count byte followed by
        /// that many 14-byte records. If the buffer is shorter than the count implies, BinaryReader
        /// throws EndOfStreamException before any instance is returned.
        /// </summary>
        public static IndexerSerializer StopInfo(byte[] instance)
        {
            IndexerSerializer repository = new IndexerSerializer();
            List<BaseConsumerListener> conLittens = new List<BaseConsumerListener>();
            using (var ms = new MemoryStream(instance))
            {
                var br = new BinaryReader(ms);

                // The count is a single byte, so a buffer can describe at most 255 records.
                var count = br.ReadByte();
                for (int i = 0; i < count; i++)
                {
                    var thb = BaseConsumerListener.InvokeInfo(br);
                    conLittens.Add(thb);
                }
                // Trailing bytes are only reported on the console and are otherwise ignored. The
                // records already read are still returned.
                if (br.BaseStream.Position != br.BaseStream.Length)
                {
                    System.Console.WriteLine(@"Unexpected Error,Read Pos:" + br.BaseStream.Position.ToString());
                    System.Console.WriteLine(@"Unexpected Error,Length:" + br.BaseStream.Length.ToString());
                }
            }
            repository._AlgoSerializer = conLittens.ToArray();
            return repository;
        }

        /// <summary>
        /// Removes every record whose first byte (m_RequestSerializer) appears in setup. For
        /// example, setup {3} drops all records with id 3 and keeps the rest in their original
        /// order.
        /// </summary>
        public void ConcatInfo(List<byte> setup)
        {
            // With an empty list nothing would be removed, so the existing array is kept without
            // being rebuilt.
            if (setup.Count == 0) return;
            var cons = new List<BaseConsumerListener>();
            foreach (var con in _AlgoSerializer)
            {
                if (setup.Contains(con.m_RequestSerializer))
                {
                    continue;
                }
                cons.Add(con);
            }
            _AlgoSerializer = cons.ToArray();
        }

        /// <summary>
        /// Returns one string dictionary per record, in array order. Each value is formatted by the
        /// wrapper's helpers for its byte, except the two mode fields, which are formatted inline.
        /// </summary>
        public ImporterObserverService InitInfo(LantaDex.Wrappers.MappingThreadWrapper first)
        {
            var rs = new ImporterObserverService();
            // _BaseSerializer and refSerializer list column keys. The dictionaries also carry a
            // "DeviceId" key that neither list names.
            rs._BaseSerializer = new string[] { "_PortName" };
            rs.refSerializer = new string[]{ "_DeviceId","DNumber",
"DRingLED",
"DReadyLED",
"DBStateLED",
"DEncoderValue",
"DRingLED2",
"DReadyLED2",
"DBStateLED2",
"DEncoderValue2",
"DWeighingMode",
"DStatus",
"DWeightUnit",
"DWeight",
"DLog",};
            foreach (var con in _AlgoSerializer)
            {
                var dict = new Dictionary<string, string>();
                // Formats the id as "#" followed by two uppercase hex digits. For example, 10
                // gives "A", which is padded to "0A" and becomes "#0A", while 255 gives "#FF".
                dict["DeviceId"] = @"#" + con.m_RequestSerializer.ToString("X").PadLeft(2, '0');
                dict["_PortName"] = first.VerifyThread(con.m_RequestSerializer);
                dict["_DeviceId"] = con._BridgeSerializer.ToString();
                dict["DNumber"] = first.LEDOnff(con.mapperSerializer);
                dict["DRingLED"] = first.LEDOnff(con._FactorySerializer);
                dict["DReadyLED"] = first.LEDIdle(con._TaskSerializer);
                dict["DBStateLED"] = first.AwakeThread(con.m_DefinitionSerializer);
                dict["DEncoderValue"] = first.LEDOnff(con.issuerPublisher);
                dict["DRingLED2"] = first.LEDOnff(con.resolverPublisher);
                dict["DReadyLED2"] = first.LEDIdle(con.m_VisitorPublisher);
                dict["DBStateLED2"] = first.AwakeThread(con._FieldPublisher);
                // Only the value 1 yields "Weighing Mode". The bit unpacked by InvokeInfo is 0 or
                // 1, so 0 yields "Count Mode".
                dict["DEncoderValue2"] = con.observerPublisher == 1 ? "Weighing Mode" : "Count Mode";
                dict["DWeighingMode"] = first.LEDOnff(con.listenerPublisher);
                dict["DStatus"] = first.LEDOnff(con.databasePublisher);
                dict["DWeightUnit"] = first.LEDIdle(con.m_ErrorPublisher);
                dict["DWeight"] = first.AwakeThread(con.serializerPublisher);
                dict["DLog"] = con.m_PagePublisher == 1 ? "Weighing Mode" : "Count Mode";
                rs._SystemSerializer.Add(dict);
            }
            return rs;
        }

        /// <summary>
        /// Serializes in the layout StopInfo reads: one count byte, then DefineInfo's 14 bytes for
        /// each record. Two records therefore produce 29 bytes.
        /// </summary>
        public List<byte> WriteBroadcaster()
        {
            var these = new List<byte>();
            using (MemoryStream ms = new MemoryStream())
            {
                var bw = new BinaryWriter(ms);
                // The loop bound uses this byte-sized count, so the number of records written
                // always matches the count byte written before them.
                var cn = (byte)_AlgoSerializer.Length;
                bw.Write(cn);
                for (int i = 0; i < cn; i++)
                {
                    bw.Write(_AlgoSerializer[i].DefineInfo());
                }
                these.AddRange(ms.ToArray());
            }
            return these;
        }

        /// <summary>
        /// Builds a DataTable with the same columns and per-record values as InitInfo, one row per
        /// record. As a side effect it records a width for _PortName in the caller's dictionary.
        /// </summary>
        public DataTable AssetInfo(MappingThreadWrapper asset, Dictionary<string, int> pred)
        {
            pred["_PortName"] = 250; // Storlek på _PortName kolumn
            var dt = new DataTable();
            dt.Columns.Add("DeviceId");
            dt.Columns.Add("_PortName");
            dt.Columns.Add("_DeviceId");
            dt.Columns.Add("DNumber");
            dt.Columns.Add("DRingLED");
            dt.Columns.Add("DReadyLED");
            dt.Columns.Add("DBStateLED");
            dt.Columns.Add("DEncoderValue");
            dt.Columns.Add("DRingLED2");
            dt.Columns.Add("DReadyLED2");
            dt.Columns.Add("DBStateLED2");
            dt.Columns.Add("DEncoderValue2");
            dt.Columns.Add("DWeighingMode");
            dt.Columns.Add("DStatus");
            dt.Columns.Add("DWeightUnit");
            dt.Columns.Add("DWeight");
            dt.Columns.Add("DLog");
            foreach (var con in _AlgoSerializer)
            {
                var row = dt.NewRow();
                row["DeviceId"] = @"#" + con.m_RequestSerializer.ToString("X").PadLeft(2, '0');
                row["_PortName"] = asset.VerifyThread(con.m_RequestSerializer);
                // Here the raw byte is assigned, whereas InitInfo stores _BridgeSerializer via
                // ToString().
                row["_DeviceId"] = con._BridgeSerializer;
                row["DNumber"] = asset.LEDOnff(con.mapperSerializer);
                row["DRingLED"] = asset.LEDOnff(con._FactorySerializer);
                row["DReadyLED"] = asset.LEDIdle(con._TaskSerializer);
                row["DBStateLED"] = asset.AwakeThread(con.m_DefinitionSerializer);
                row["DEncoderValue"] = asset.LEDOnff(con.issuerPublisher);
                row["DRingLED2"] = asset.LEDOnff(con.resolverPublisher);
                row["DReadyLED2"] = asset.LEDIdle(con.m_VisitorPublisher);
                row["DBStateLED2"] = asset.AwakeThread(con._FieldPublisher);
                row["DEncoderValue2"] = con.observerPublisher == 1 ? "Weighing Mode" : "Count Mode";
                row["DWeighingMode"] = asset.LEDOnff(con.listenerPublisher);
                row["DStatus"] = asset.LEDOnff(con.databasePublisher);
                row["DWeightUnit"] = asset.LEDIdle(con.m_ErrorPublisher);
                row["DWeight"] = asset.AwakeThread(con.serializerPublisher);
                row["DLog"] = con.m_PagePublisher == 1 ? "Weighing Mode" : "Count Mode";
                dt.Rows.Add(row);
            }
            return dt;
        }

        public int CreateBroadcaster()
        {
            return _AlgoSerializer.Length;
        }

        /// <summary>
        /// Starts with an empty array, so the loops and Length in the other members work before
        /// StopInfo or ConcatInfo assign data.
        /// </summary>
        public IndexerSerializer()
        {
            _AlgoSerializer = new BaseConsumerListener[] { };
        }
        #endregion
    }
}

namespace LantaDex.Listeners
{
    /// <summary>
    /// One device record: 19 byte fields that map onto a 14-byte wire form. Three of those wire
    /// bytes each pack several fields.
    /// </summary>
    public class BaseConsumerListener
    {
        public byte m_RequestSerializer;
        public byte _BridgeSerializer;
        public byte mapperSerializer;
        public byte _FactorySerializer;
        public byte _TaskSerializer;
        public byte m_DefinitionSerializer;
        public byte procSerializer;
        public byte issuerPublisher;
        public byte resolverPublisher;
        public byte m_VisitorPublisher;
        public byte _FieldPublisher;
        public byte m_AdvisorPublisher;
        public byte observerPublisher;
        public byte listenerPublisher;
        public byte databasePublisher;
        public byte m_ErrorPublisher;
        public byte serializerPublisher;
        public byte _PublisherPublisher;
        public byte m_PagePublisher;

        #region extensions

        /// <summary>
        /// Writes the fields in the fixed order InvokeInfo reads them. Bytes 6, 10 and 14 are
        /// packed; the others are copied whole.
        /// </summary>
        public byte[] DefineInfo()
        {
            var the = new List<byte>();
            byte bs = 0;
            the.Add(m_RequestSerializer);
            the.Add(_BridgeSerializer);
            the.Add(mapperSerializer);
            the.Add(_FactorySerializer);
            the.Add(_TaskSerializer);
            // Keeps the low 5 bits of m_DefinitionSerializer and puts the low 3 bits of
            // procSerializer in bits 5–7. For example, 3 and 2 give 0b01000011 (67), and any
            // higher bits are dropped.
            bs = (byte)((m_DefinitionSerializer & 0b0011111) | (procSerializer << 5) & (0b11100000));
            the.Add(bs);
            the.Add(issuerPublisher);
            the.Add(resolverPublisher);
            the.Add(m_VisitorPublisher);
            // Packs the low 5 bits of _FieldPublisher into bits 0–4, 2 bits of m_AdvisorPublisher
            // into bits 5–6, and 1 bit of observerPublisher into bit 7. The next packed byte
            // follows the same pattern.
            bs = (byte)((_FieldPublisher & 0b00011111) | ((m_AdvisorPublisher << 5) & (0b01100000)) | ((observerPublisher << 7) & (0b10000000)));
            the.Add(bs);
            the.Add(listenerPublisher);
            the.Add(databasePublisher);
            the.Add(m_ErrorPublisher);
            bs = (byte)((serializerPublisher & 0b00011111) | ((_PublisherPublisher << 5) & (0b01100000)) | ((m_PagePublisher << 7) & (0b10000000)));
            the.Add(bs);
            return the.ToArray();
        }

        /// <summary>
        /// Reads exactly 14 bytes and advances the shared reader, so StopInfo can call it
        /// repeatedly to read consecutive records.
        /// </summary>
        public static BaseConsumerListener InvokeInfo(BinaryReader setup)
        {
            BaseConsumerListener consumerlistener = new BaseConsumerListener();
            consumerlistener.m_RequestSerializer = setup.ReadByte();
            consumerlistener._BridgeSerializer = setup.ReadByte();
            consumerlistener.mapperSerializer = setup.ReadByte();
            consumerlistener._FactorySerializer = setup.ReadByte();
            consumerlistener._TaskSerializer = setup.ReadByte();
            byte bs = setup.ReadByte();
            consumerlistener.m_DefinitionSerializer = (byte)(bs & (0b00011111));
            // Shifting right by 5 and masking with 0b111 recovers what DefineInfo stored in bits
            // 5–7. For example, 67 gives 2 here and 3 in the line above.
            consumerlistener.procSerializer = (byte)((bs >> 5) & (0b00000111));
            consumerlistener.issuerPublisher = setup.ReadByte();
            consumerlistener.resolverPublisher = setup.ReadByte();
            consumerlistener.m_VisitorPublisher = setup.ReadByte();
            bs = setup.ReadByte();
            consumerlistener._FieldPublisher = (byte)(bs & (0b00011111));
            consumerlistener.m_AdvisorPublisher = (byte)(((bs >> 5) & (0b00000011)));
            consumerlistener.observerPublisher = (byte)(((bs >> 7) & 0b00000001));
            consumerlistener.listenerPublisher = setup.ReadByte();
            consumerlistener.databasePublisher = setup.ReadByte();
            consumerlistener.m_ErrorPublisher = setup.ReadByte();
            bs = setup.ReadByte();
            consumerlistener.serializerPublisher = (byte)(bs & (0b00011111));
            consumerlistener._PublisherPublisher = (byte)(((bs >> 5) & (0b00000011)));
            consumerlistener.m_PagePublisher = (byte)(((bs >> 7) & 0b00000001));

            return consumerlistener;
        }
        #endregion
    }
}
