/*
 * Holds static helpers that query and check a device's configuration through a ReaderSerializer or
 * a WatcherRole. InsertParser runs a fixed sequence of commands and reads back 16-bit words.
 * CalculateParser repeats that read until two CRCs agree. ViewParser compares a parsed
 * configuration (RepositoryField) with the device's version and system value and throws on the
 * first mismatch. SearchParser reads each configuration item from the device and collects the
 * first parsed entry of each, keyed by its type. CheckParser maps a parameter name to its position
 * in _ParamsRole.
 */
using LantaDex.Models;
using LantaDex.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.Consumers;
using WeldaRex.Resolver;
using WeldaRex.Rules;

namespace WeldaRex.Watchers
{
    public class RuleFieldWatcher
    {

        /// <summary>
        /// The position of each name is its byte code as returned by CheckParser, so reordering or
        /// inserting entries changes those codes.
        /// </summary>
        public static readonly string[] _ParamsRole = { "Standby", "Scan", "PairMaster", "PairSlave",
            "State", "SubState", "GMode", "AMode", "BatteryLevel", "BoardInfo", "BootLoader",
            "LEstate", "AppState", "FWVersion", "HWVersion", "BTAddress", "ChargerCase", "LampState",
            "EarSensors", "EarAuto", "Param20" };
        /// <summary>
        /// The match is ordinal and case-sensitive; an unknown name throws instead of returning a
        /// default.
        /// </summary>
        public static byte CheckParser(string name)
        {
            for (int index = 0; index < _ParamsRole.Length; index++)
            {
                if (_ParamsRole[index].Equals(name))
                {
                    return (byte)index;
                }
            }
            throw new Exception("GetMapParam: " + name);
        }

        /// <summary>
        /// Repeats the read up to 5 times and returns as soon as a CRC repeats an earlier one. For
        /// example, results A, B, A return A on the third attempt. If all five differ, the result
        /// is ushort.MaxValue.
        /// </summary>
        public static ushort CalculateParser(ReaderSerializer init,uint vis_high)
        {
            List<ushort> crcList = new List<ushort>();
            for (int attempt = 0; attempt < 5; attempt++)
            {
                byte[] data = InsertParser(init,vis_high);
                ushort crc = VisitorVisitor.ManageDatabase(data);
                if (crcList.Contains(crc))
                {
                    HelperField.CalculateError().log(string.Concat(new string[]
                    {
                        "computeCrc16, crc result: ",
                        crc.ToString("X"),
                        ", conflict: check data in frame: ",
                        attempt.ToString()
                    }));
                    return crc;
                }
                crcList.Add(crc);
            }
            return ushort.MaxValue;
        }

        /// <summary>
        /// Every read sends the same fixed command sequence first, so repeated calls start from the
        /// same device state.
        /// </summary>
        public static byte[] InsertParser(ReaderSerializer key, uint max_connection)
        {
            key.CalcSingleton(0x1f, 0u, 1u, 2000);
            // The extra 0x26 command is sent only for the two system values m_MockPublisher and
            // _PrinterPublisher.
            if (max_connection == ProcConsumer.m_MockPublisher || max_connection == ProcConsumer._PrinterPublisher)
            {
                key.CalcSingleton(0x26, 0u, 15u, 2000);
            }
            key.CalcSingleton(0x1e, 0u, 64u, 2000);
            key.CalcSingleton(0x1e, 64u, 64u, 2000);
            key.CalcSingleton(0x1f, 0u, 224u, 2000);
            // Reads 16 words (32 bytes), or 8 words (16 bytes) when ViewException accepts the
            // system value.
            int wordCount = 16;
            if (ProcConsumer.ViewException(max_connection))
            {
                wordCount = 8;
            }
            List<byte> data = new List<byte>();
            for (uint index = 0u; index < wordCount; index += 1u)
            {
                // The offset advances by 2 per word, giving 0, 2, 4 … 30 for 16 words.
                uint offset = index << 1;
                key.CalcSingleton(0x1f, offset, 30u, 2000);
                uint value = key.OrderSingleton(0x20, 2000);
                // Each value is stored low byte first; for example, 0x1234 adds 34 then 12.
                byte low = (byte)(value & 255u);
                byte high = (byte)(value >> 8 & 255u);
                data.Add(low);
                data.Add(high);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Throws on the first inconsistency found: version, then system value, then each entry in
        /// order.
        /// </summary>
        public static void ViewParser(WatcherRole value, RepositoryField ord)
        {
            // A zero expected version skips the check; otherwise the device value must equal it or
            // be 0 or 1.
            if (ord.InterruptPage() != 0)
            {
                if (value.LogoutBase().SearchBase().QueryComparator() != ord.InterruptPage() && value.LogoutBase().SearchBase().QueryComparator() != 0
                    && value.LogoutBase().SearchBase().QueryComparator() != 1)
                {
                    throw new Exception("Version mismatch");
                }
            }
            // The system value must be one of the two publisher constants or be accepted by
            // SearchException or ViewException.
            uint sysName = value.LogoutBase().SearchBase().ResetComparator();
            if (sysName != ProcConsumer.m_MockPublisher && sysName != ProcConsumer._PrinterPublisher && !ProcConsumer.SearchException(sysName) && !ProcConsumer.ViewException(sysName ))
            {
                throw new Exception("CheckSystemConfig, unsupport sys name: " + sysName.ToString("X"));

            }

            foreach (var entry in ord._RegField)
            {

                
                // Applies to entries whose type is the enum's zero value, DSP_CODE or DHA_CODE;
                // their page must be accepted by CalculateException for this system.
                if (!(entry.errorHelper != default(AdvisorVisitor.CompositionEventState) && entry.errorHelper != AdvisorVisitor.CompositionEventState.DSP_CODE)
                    || entry.errorHelper == AdvisorVisitor.CompositionEventState.DHA_CODE)
                {
                    if (!ProcConsumer.CalculateException(sysName, entry.pageHelper))
                    {
                        throw new Exception(entry.errorHelper.ToString() + " error page: " + entry.pageHelper);
                    }
                }
                // Applies to CUST_DEFAULT, DSP_PARAM, MP_DATA, AUDIO_DATA and Customer0 entries;
                // their _HelperHelper flag must equal what ComputeException returns for the
                // system.
                if (!(entry.errorHelper != AdvisorVisitor.CompositionEventState.CUST_DEFAULT 
                    && entry.errorHelper != AdvisorVisitor.CompositionEventState.DSP_PARAM
                    && entry.errorHelper != AdvisorVisitor.CompositionEventState.MP_DATA
                    && entry.errorHelper != AdvisorVisitor.CompositionEventState.AUDIO_DATA)
                    || entry.errorHelper == AdvisorVisitor.CompositionEventState.Customer0)
                {
                    if (!(ProcConsumer.ComputeException(sysName) == entry._HelperHelper))
                    {
                        string message = entry.errorHelper.ToString() + " page should be copied to: " + Environment.NewLine;
                        message=message+ "sys: " + sysName.ToString("X") + Environment.NewLine;
                        message = message + entry.errorHelper.ToString()+" isInBank: " + (entry._HelperHelper ? "Yes": "No") + Environment.NewLine;

                        throw new Exception(message);
                    }
                }
                
                // On systems accepted by SearchException or ViewException, every entry's
                // annotationHelper must equal m_RecordPublisher.
                if (ProcConsumer.SearchException(sysName) || ProcConsumer.ViewException(sysName))
                {
                    if (entry.annotationHelper != ProcConsumer.m_RecordPublisher)
                    {
                        throw new Exception(entry.errorHelper.ToString() +
                            " annotation should be written to: " + entry.annotationHelper.ToString());
                    }
                }
            }
        }

        // aging = 10000ms
        public static Dictionary<AdvisorVisitor.CompositionEventState, RepositoryField.DatabaseHelper> SearchParser(WatcherRole config)
        {
            Dictionary<AdvisorVisitor.CompositionEventState, RepositoryField.DatabaseHelper> result = new Dictionary<AdvisorVisitor.CompositionEventState, RepositoryField.DatabaseHelper>();
            
            var visitor = config.RestartBase().RestartSingleton();
            foreach (var item in visitor.SearchDatabase())
            {
                // Items with either id equal to uint.MaxValue are skipped, as are OTA_Tmp and NVDS
                // items, so no request is sent for them.
                if (item._IndexerConsumer == uint.MaxValue)
                {
                    continue;
                }
                if (item.classConsumer == uint.MaxValue)
                {
                    continue;
                }
                if (item.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.OTA_Tmp)
                {
                    continue;
                }
                if (item.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.NVDS)
                {
                    continue;
                }

                // api send get config command
                byte[] data = config.RestartBase().ComputeSingleton(item.classConsumer, item._IndexerConsumer, 10000).ToArray();

                // Items whose data parses to no entries are left out of the result.
                RepositoryField field = new RepositoryField(data, false);
                if (field._RegField.Count == 0)
                {
                    continue;
                }
                var entry = field._RegField[0];

                // Only the first entry of each item is kept; a later item with the same type
                // replaces the earlier one.
                result[entry.errorHelper] = entry;
            }
            return result;
        }

    }
    
}
