/*
 * Holds a parameter image made of a header and three DSP tables (general, MEQ and WDRC), either
 * filled with defaults or parsed from a byte array, and turns it back into bytes. The default
 * constructor builds the tables before the header, because the default header takes its
 * image_length from their sizes. The byte constructor reads the header and then the tables in
 * stream order. toImageData writes the tables' element bytes in that same order and passes them
 * with the header to PackImageData.packHeaderBody. The AP parameter object is created but is not
 * part of the written body.
 */
using NAudio.Wave;

using System;
using System.Collections.Generic;
using System.Text;

using System.Runtime.Serialization.Formatters.Binary;
namespace WeldaRex.enum_struct.ha
{
    public class HA_Struct
    {
        public img_header_data_t _header;
        public HA_DSPParameter_Table _HA_DSPParameter_Table;
        public HA_DSPParameter_MEQTable _HA_DSPParameter_MEQTable;
        public HA_DSPParameter_WDRCTable _HA_DSPParameter_WDRCTable;
        public HA_APParameter _HA_APParameter;
        public HA_APParameter HA_APParameter { get; internal set; }
        public HA_Struct()
        {
            clear();
            // ReadBody must run before ReadHeader here, since the null branch of ReadHeader calls
            // GetTableSize, which uses all three tables.
            ReadBody(null);
            ReadHeader(null);
        }
        public HA_Struct( byte[] data)
        {
            clear();
            System.IO.BinaryReader br;
            // The header comes first in the stream, so ReadHeader must consume it before ReadBody
            // reads the tables.
            br = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
            ReadHeader(br);
            ReadBody(br);
        }

        private void ReadBody(System.IO.BinaryReader br)
        {
            if (br == null)
            {
                _HA_DSPParameter_Table = new HA_DSPParameter_Table();
                _HA_DSPParameter_MEQTable = new HA_DSPParameter_MEQTable();
                _HA_DSPParameter_WDRCTable = new HA_DSPParameter_WDRCTable();
                _HA_APParameter = new HA_APParameter();
            }
            else
            {
                // Fixed byte counts are read: 48, then 108*2 = 216, then 198*16 = 3168, so the
                // body uses 3432 bytes in all. ReadBytes returns fewer bytes without throwing if
                // the stream ends early.
                _HA_DSPParameter_Table = new HA_DSPParameter_Table(br.ReadBytes(48));
                _HA_DSPParameter_MEQTable = new HA_DSPParameter_MEQTable(br.ReadBytes(108 * 2), 8, 0x1B);
                _HA_DSPParameter_WDRCTable = new HA_DSPParameter_WDRCTable(br.ReadBytes(198 * 16), 16, 198);
                // The AP parameter is not read from the stream and stays at its defaults.
                _HA_APParameter = new HA_APParameter();
            }
        }
        public void ReadHeader(System.IO.BinaryReader br)
        {
            if (br != null)
            {
                _header = img_header_data_t.read(br);
            }
            else
            {
                _header = new img_header_data_t();
                byte[] signatureByte = new byte[] { 0x50, 0x58, 0x44, 0x43 };
                _header = new img_header_data_t();
                // BitConverter follows the machine's byte order, so the stored value depends on
                // endianness.
                _header._signature = BitConverter.ToUInt32(signatureByte, 0);
                _header.format_version = 0x1;
                _header._crc16 = 0x0;
                _header.image_signature = BitConverter.ToUInt16(ImageSignature.DSP_Parameter, 0);
                _header._image_version[0] = 1;
                _header._image_version[1] = 0;
                // The cast keeps only the low 16 bits of the summed table size.
                _header.image_length = (UInt16)this.GetTableSize();
            }
        }

        public int GetTableSize()
        {
            int size = 0;

            // Only the three DSP tables count toward the size; the AP parameter adds nothing.
            size = size + this._HA_DSPParameter_Table.GetTableSize() + this._HA_DSPParameter_MEQTable.GetTableSize() + this._HA_DSPParameter_WDRCTable.GetTableSize();
            return size;
        }
        protected void clear()
        {

            // Only the header is reset; ReadBody replaces every table afterward.
            _header = null;

        }
        public List<byte> toImageData()
        {
            List<byte> listBody = new List<byte>();
            getImageBodyData(listBody);
            return PackImageData.packHeaderBody(_header, listBody);


        }

        private void getImageBodyData(List<byte> listBody)
        {
            // Tables are written in the same order ReadBody reads them, so the output can be
            // parsed again.
            foreach (HA_Table.HA_Element element in _HA_DSPParameter_Table._hA_Elements)
            {
                listBody.AddRange(element.GetBytes());
            }
            foreach (HA_Table.HA_Element element in _HA_DSPParameter_MEQTable._hA_Elements)
            {
                listBody.AddRange(element.GetBytes());
            }
            foreach (HA_Table.HA_Element element in _HA_DSPParameter_WDRCTable._hA_Elements)
            {
                listBody.AddRange(element.GetBytes());
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("_HA_DSPParameter_Table");
            sb.AppendLine(_HA_DSPParameter_Table.ToString());
            sb.AppendLine("--------------");
            sb.AppendLine("_HA_DSPParameter_MEQTable");
            sb.AppendLine(_HA_DSPParameter_MEQTable.ToString());
            sb.AppendLine("--------------");
            sb.AppendLine("_HA_DSPParameter_WDRCTable");
            sb.AppendLine(_HA_DSPParameter_WDRCTable.ToString());
            sb.AppendLine("--------------");
            sb.AppendLine("header type=" + _header.ToString());
            return sb.ToString();
        }
    }
}
