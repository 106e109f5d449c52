/*
 * Reads, writes and displays a table of VR key event mappings. The binary form is one count byte
 * followed by that many 6-byte records: a 32-bit StateMask, a vr_key byte and an Event byte, so
 * two records take 13 bytes. read parses that form, and toImageData writes it back after checking
 * the count. toDataTable turns the records into display rows through an MMI_Mapping, and loadImage
 * always throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using WeldaRex.mmi_mapping;

namespace WeldaRex.enum_struct
{
    /// <summary>
    /// typedef struct
    /// {
    ///     uint32_t     StateMask;      //!< State that must be active before mapping is possible
    ///     eMMI_VR_KEY  vr_key;         //!< VR Key
    ///     eMMI_Event   Event;          //!< Event
    /// } MMI_VR_KEY_EVENT_MAP_t;
    /// </summary>
    public class vr_key_setting_s : IImage
    {
        public const string VR_KEY_PREFIX = "VRK_";
        public const int VR_KEY_EVENT_MAX = 32;
        public byte vr_key_event_number;
        public event_vr_key_t[] vr_key_event_table;

        public static vr_key_setting_s read(byte[] buf)
        {
            vr_key_setting_s result = new vr_key_setting_s();
            // A null or empty buffer gives null rather than an empty setting.
            if ((buf == null) || (buf.Length == 0))
            {
                return null;
            }
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf)))
            {
                // The count byte, up to 255, is used as read without checking VR_KEY_EVENT_MAX; a
                // buffer shorter than the count implies makes BinaryReader throw
                // EndOfStreamException.
                result.vr_key_event_number = br.ReadByte();
                result.vr_key_event_table = new event_vr_key_t[result.vr_key_event_number];
                for (int a = 0; a < result.vr_key_event_number; a++)
                {
                    result.vr_key_event_table[a] = event_vr_key_t.read(br);
                }
            }
            return result;
        }

        public void loadImage(byte[] data)
        {
            throw new NotSupportedException();
        }

        public List<byte> toImageData()
        {
            // A null table with a zero count serializes to no bytes at all, while an empty
            // non-null table with a zero count yields the single byte 0.
            if (this.vr_key_event_table == null && this.vr_key_event_number == 0)
            {
                return new List<byte>();
            }
            else if (this.vr_key_event_number != (this.vr_key_event_table == null ? 0 : this.vr_key_event_table.Length))
            {
                throw new System.Exception("VR Setting number error");
            }
            else if (this.vr_key_event_number > vr_key_setting_s.VR_KEY_EVENT_MAX)
            {
                throw new System.Exception("VR Setting number excedd max number");
            }
            List<byte> lbff = new List<byte>();
            lbff.Add(this.vr_key_event_number);
            foreach (var item in vr_key_event_table)
            {
                lbff.AddRange(item.toBinary());
            }
            return lbff;
        }

        public DataTable toDataTable(MMI_Mapping mm)
        {
            DataTable ret = new DataTable();
            ret.Columns.Add("no", typeof(int));
            ret.Columns.Add("event", typeof(string));
            ret.Columns.Add("vr_key", typeof(string));
            ret.Columns.Add("statemask", typeof(string));
            if (this.vr_key_event_table == null)
            {
                return ret;
            }
            int i = 0;
            foreach (var item in vr_key_event_table)
            {
                // Rows are numbered from 1, and a vr_key of 5 is shown as VRK_5.
                i++;
                DataRow dr = ret.NewRow();
                dr["no"] = i;
                dr["event"] = mm.Event(item.Event);
                dr["vr_key"] = vr_key_setting_s.VR_KEY_PREFIX + item.vr_key;
                dr["statemask"] = button_setting_s.toButtonStatus(item.StateMask, mm._dicButtonStatus);
                ret.Rows.Add(dr);
            }
            return ret;
        }

        public static List<string> getButtonText()
        {
            List<string> ret = new List<string>();
            // Gives the 32 labels VRK_0 to VRK_31, one per allowed table entry.
            for (int i = 0; i < VR_KEY_EVENT_MAX; i++)
            {
                ret.Add(VR_KEY_PREFIX + i);
            }
            return ret;
        }

        public int getDataCount()
        {
            return vr_key_event_number;
        }
    }

    public class event_vr_key_t
    {
        public uint StateMask;
        public byte vr_key;
        public byte Event;

        public static event_vr_key_t read(BinaryReader br)
        {
            event_vr_key_t result = new event_vr_key_t();
            result.StateMask = br.ReadUInt32();
            result.vr_key = br.ReadByte();
            result.Event = br.ReadByte();
            return result;
        }

        public byte[] toBinary()
        {
            List<byte> ret = new List<byte>();
            // BitConverter uses the host byte order, which matches the little-endian order
            // ReadUInt32 reads only on little-endian hosts.
            ret.AddRange(BitConverter.GetBytes(this.StateMask));
            ret.Add(this.vr_key);
            ret.Add(this.Event);
            return ret.ToArray();
        }
    }
}
