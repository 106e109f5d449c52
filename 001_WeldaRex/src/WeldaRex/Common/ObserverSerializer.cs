/*
 * Holds a count byte and that many six-byte ErrorSerializer records, and converts between this
 * object, its byte form and a table. LoginProcess parses bytes into the object. WriteBroadcaster
 * checks the count against the array and against a limit of 32 before writing the same layout
 * back. ManageProcess turns each record into a numbered row using lookups on the spec it is given,
 * and MapProcess builds 32 labels with the same prefix as that table's third column.
 */
using LantaDex.Adapter;
using LantaDex.Authentication;
using LantaDex.Composer;
using LantaDex.Connections;
using LantaDex.Converter;
using LantaDex.Definitions;
using LantaDex.IOService;
using LantaDex.IOService.Readers;
using LantaDex.IOService.Sender;
using LantaDex.Mapper;
using LantaDex.Mapper.Project;
using LantaDex.Mapper.UMALL_G;
using LantaDex.MySqlDB;
using LantaDex.MySqlDB.Struct;
using LantaDex.PacketStructure;
using LantaDex.Processing;
using LantaDex.Serialization;
using LantaDex.Stubs;
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using WeldaRex.Consumers;
using WeldaRex.Controllers;
using WeldaRex.Conveyors;
using WeldaRex.Helpers;
using WeldaRex.Listeners;
using WeldaRex.Mappers;
using WeldaRex.Originators;

namespace WeldaRex.Common
{
    #region --> ProjectInfo <--
    public class ObserverSerializer : WeldaRex.Rules.FieldAdvisorRule
    {
        public byte m_ListenerSerializer;
        /// <summary>
        /// Records in input order; WriteBroadcaster requires its length to equal
        /// m_ListenerSerializer.
        /// </summary>
        public LantaDex.Models.ErrorSerializer[] _DatabaseSerializer;
        public static ObserverSerializer LoginProcess(byte[] init)
        {
            ObserverSerializer result = new ObserverSerializer();
            // Null or empty input returns null rather than an empty object.
            if (init == null || init.Length == 0) return null;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(init)))
            {
                result.m_ListenerSerializer = reader.ReadByte();
                // The first byte sets how many six-byte records follow, e.g. 2 means 13 bytes in
                // all; a shorter buffer makes the reader throw.
                result._DatabaseSerializer = new LantaDex.Models.ErrorSerializer[result.m_ListenerSerializer];
                for(int index = 0;index<result.m_ListenerSerializer;index++)
                {
                    result._DatabaseSerializer[index] = LantaDex.Models.ErrorSerializer.ForgotProcess(reader);
                }
            }
            return result;
        }
        public List<byte> WriteBroadcaster()
        {
            // A null array with count zero writes nothing at all, not even the count byte, while
            // an empty array with count zero still writes the single byte 0.
            if (_DatabaseSerializer == null && m_ListenerSerializer == 0) return new List<byte>();
            // Count and array length must agree, and a null array counts as length zero.
            if (m_ListenerSerializer != (_DatabaseSerializer == null ? 0 : _DatabaseSerializer.Length)) throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155436));
            if (m_ListenerSerializer > 32) { throw new Exception(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155486)); }// for error
            List<byte> bytes = new List<byte>();
            bytes.Add(m_ListenerSerializer);
            foreach(LantaDex.Models.ErrorSerializer item in _DatabaseSerializer)
            {
                bytes.AddRange(item.DisableProcess());
            }
            return bytes;
        }
        /// <summary>
        /// Always builds the four columns; a null record array yields the empty table.
        /// </summary>
        public DataTable ManageProcess(MappingThreadWrapper spec)
        {
            DataTable table = new DataTable();
            table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155560), typeof(int));
            table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(35000));
            table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155568));
            table.Columns.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155584));
            if (_DatabaseSerializer == null) return table;
            int index = 0;
            foreach(LantaDex.Models.ErrorSerializer item in _DatabaseSerializer)
            {
                // Incremented before use, so row numbers start at 1.
                index++;
                DataRow row = table.NewRow();
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155560)] = index;
                // The second column takes spec's text for the record's second byte; the fourth
                // takes a value computed from its 32-bit field and spec.publisherAdvisor.
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(35000)] = spec.Event(item._PageSerializer);
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155568)] = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155606) + item.publisherSerializer.ToString();
                row[WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155584)] = ProcessAnnotationStub.CalculateInfo(item.m_SerializerSerializer,spec.publisherAdvisor);
                table.Rows.Add(row);
            }
            return table;
        }
        /// <summary>
        /// Labels 0 to 31, matching the 32-record limit in WriteBroadcaster.
        /// </summary>
        public static List<string> MapProcess()
        {
            List<string> list = new List<string>();
            for (int index = 0; index < 32; index++)
            {
                list.Add(WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(155606) + index.ToString());
            }
            return list;
        }
        /// <summary>
        /// Returns the stored count, not the array length, so the two can differ until
        /// WriteBroadcaster checks them.
        /// </summary>
        public int CreateBroadcaster()
        {
            return m_ListenerSerializer;
        }
        public ObserverSerializer()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }
    }
    #endregion
}
