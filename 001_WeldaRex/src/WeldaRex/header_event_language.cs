using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace WeldaRex
{
    /// <summary>
    /// Event table of one language: version, event count, reserved byte, then one 2-byte
    /// event_element_t per event.
    /// </summary>
    public class header_event_language
    {
        public string comment = "";

        public UInt16 _version;
        public Byte _event_count;
        public Byte _reserved_0;
        public List<event_element_t> _element = new List<event_element_t>();

        public static header_event_language read(BinaryReader br)
        {
            var ret = new header_event_language();
            ret._version = br.ReadUInt16();
            ret._event_count = br.ReadByte();
            ret._reserved_0 = br.ReadByte();
            for (int i = 0; i < ret._event_count; i++)
            {
                ret._element.Add(event_element_t.read(br));
            }
            return ret;
        }

        public byte[] getBytes()
        {
            this._version = 1;
            this._reserved_0 = 0xff;
            this._event_count = (byte)this._element.Count;
            var list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(this._version));
            list.Add(this._event_count);
            list.Add(this._reserved_0);
            foreach (var e in this._element)
            {
                list.Add(e.event_id);
                list.Add(e.prompt_index);
            }
            return list.ToArray();
        }

        public header_event_language copy()
        {
            var ret = new header_event_language();
            ret.comment = this.comment;
            ret._version = this._version;
            ret._event_count = this._event_count;
            ret._reserved_0 = this._reserved_0;
            foreach (var e in this._element)
            {
                ret._element.Add(e.copy());
            }
            return ret;
        }

        public override string ToString()
        {
            return "_version=" + _version + "\n_event_count=" + _event_count + "\n";
        }
    }
}
