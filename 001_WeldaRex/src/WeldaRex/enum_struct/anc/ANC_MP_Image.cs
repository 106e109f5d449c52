/*
 * Reads and writes an ANC parameter image: an image header followed by a body made of a fixed
 * 8-byte prefix, an offset and length entry per element, an entry for the name area, the element
 * data blocks, and packed name records. read parses a buffer into these fields and seeks to each
 * block by an offset measured from the first body byte, then decodes the names. For a new image,
 * the default constructor prepares the header. Callers then add elements with addElementData and
 * call toImageData, which recomputes every offset and length through getImageBodyData and wraps
 * the body with PackImageData.packHeaderBody. Each element carries up to four names, one per
 * profile index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WeldaRex.enum_struct.anc
{
    public class ANC_MP_Image
    {
        public img_header_data_t _header;
        public ushort version;
        public byte count;
        public byte num_profile;
        public uint reserved;

        public List<ANC_Param_Table_Element> element;

        public class ANC_Param_Table_Element {
            public uint offset;
            public uint len;
            public string[] names;
            public byte[] data;
        }

        public uint name_offset;
        public uint name_len;

        private LogBinMsg _log = LogBinMsg.getLog();
        public bool IS_DEBUG = true;



        public ANC_MP_Image() {
            _header = new img_header_data_t();
            // Starts from the default code header, then sets the ANC parameter signature and
            // version bytes. A single optional entry is serialized against the header's image
            // offset.
            this._header.code_header = fs_code_image_header_t.toDefault("IMGDATA");
            this._header.code_header._image_signature = BitConverter.ToUInt16(ImageSignature.ANC_Parameter, 0);
            this._header.code_header.changeImageVersion(new byte[] { 2, 2, 0, 0, 0, 0 });
            OptionalInformation optional = new OptionalInformation();
            optional.addData((byte)7, BitConverter.GetBytes(0));
            this._header.code_header._optional_data = optional.toBytes((int)_header.code_header._image_offset);
            // Element starts empty; with no addElementData calls, getImageBodyData writes a table
            // with zero entries.
            element = new List<ANC_Param_Table_Element>();
        }
        /// <summary>
        /// Insertion order sets each element's table index, which also becomes the tens digit of
        /// its name record indices.
        /// </summary>
        public void addElementData(ANC_Param_Table_Element e) {
            element.Add(e);
        }
        public ANC_MP_Image(byte[] buf) {
            read(buf);
        }
        public void read(byte[] buf) {
            try {
                System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(buf));
                this._header = img_header_data_t.read(reader);
                // The header is checked against ANC_Parameter before any body field is parsed.
                this._header.checkImageHeader(FileSystemTable.ImageName.ANC_Parameter);
                // offset0 marks the first body byte; every element and name offset in the table is
                // measured from it.
                long offset0 = reader.BaseStream.Position;
                this.version = reader.ReadUInt16();
                this.count = reader.ReadByte();
                this.num_profile = reader.ReadByte();
                this.reserved = reader.ReadUInt32();
                this.element = new List<ANC_Param_Table_Element>();
                for (int i = 0; i < count; i++) {
                    ANC_Param_Table_Element ele = new ANC_Param_Table_Element();
                    ele.offset = reader.ReadUInt32();
                    ele.len = reader.ReadUInt32();
                    // Each element gets four name slots, one per profile index, which readName
                    // fills later; slots without a record stay null.
                    ele.names = new string[4];
                    this.element.Add(ele);

                    if (IS_DEBUG) {
                        _log.log("read.offset=0x" + ele.offset.ToString("X"));
                        _log.log("read.len___=0x" + ele.len.ToString("X"));
                    }
                }
                this.name_offset = reader.ReadUInt32();
                this.name_len = reader.ReadUInt32();

                if (IS_DEBUG) {
                    _log.log("name_offset=0x" + name_offset.ToString("X"));
                    _log.log("name_len=0x" + name_len.ToString("X"));
                }

                // Data blocks are read only after the whole table, by seeking to each offset, so
                // their order in the buffer need not match table order. ReadBytes returns fewer
                // than len bytes if the buffer ends early.
                foreach (ANC_Param_Table_Element ele in this.element) {
                    long os_rd = offset0 + ele.offset;
                    reader.BaseStream.Seek(os_rd, System.IO.SeekOrigin.Begin);
                    ele.data = reader.ReadBytes((int)ele.len);

                    if (IS_DEBUG) {
                        System.Console.WriteLine("read_len=" + ele.data.Length.ToString());
                    }
                }
                reader.BaseStream.Seek(this.name_offset + offset0, System.IO.SeekOrigin.Begin);
                byte[] buf_name = reader.ReadBytes((int)name_len);
                if (IS_DEBUG)
                {
                    _log.log("read_name_data=" + BitConverter.ToString(buf_name));
                    _log.log("read_buf_name.Length=" + buf_name.Length.ToString());
                }
                readName(buf_name);
            } catch (Exception e) {
                _log.writeError(e);
                // Any parse failure, including one raised inside readName, is logged and then
                // thrown again with a fixed message prefix.
                throw new Exception("read ANC MP image fail : " + e.Message);
            }
        }
        /// <summary>
        /// Each name record is an index byte, a length byte, then that many UTF-8 bytes, repeated
        /// until buf ends. The index packs the element number in the tens and the profile in the
        /// units: 23 means element 2, profile 3.
        /// </summary>
        private void readName(byte[] buf) {
            System.IO.BinaryReader reader = new System.IO.BinaryReader(new System.IO.MemoryStream(buf));
            while (reader.BaseStream.Position < reader.BaseStream.Length) {
                byte eleindex = reader.ReadByte();

                byte ele_name_len = reader.ReadByte();
                byte[] data = reader.ReadBytes((int)ele_name_len);

                int index = eleindex / 10;
                int pindex = eleindex % 10;
                // A units digit of 4 or more is rejected because names has four slots. A tens
                // digit past the element list makes the list lookup throw, which read reports as
                // its failure.
                if (pindex >= ANC_File.MAX_NUM_PROFILE)
                {
                    throw new Exception("data error exceed num_profile");
                }
                string name = System.Text.Encoding.UTF8.GetString(data);
                this.element[index].names[pindex] = name;
                if (IS_DEBUG)
                {
                    _log.log(index.ToString() + "," + pindex.ToString() + "=" + name);
                }
            }
        }

        /// <summary>
        /// Header plus body may not exceed 2 × 4096 = 8192 bytes; a larger image throws and is not
        /// truncated.
        /// </summary>
        public List<byte> toImageData() {
            List<byte> data = this.getImageBodyData();
            List<byte> ret = PackImageData.packHeaderBody(this._header, data);
            if (ret.Count > (2 * 4096))
            {
                throw new Exception("exceed image capacity : " + ret.Count.ToString() + " bytes > " + (2 * 4096).ToString() + " bytes");
            }
            return ret;
        }
        public List<byte> getImageBodyData() {
            // Writing always sets version to 1 and count to the current element count, replacing
            // any values read earlier. Count is a byte, so only the low 8 bits of the element
            // count are kept.
            version = 1;
            if (element == null) {
                element = new List<ANC_Param_Table_Element>();
            }
            count = (byte)element.Count;
            List<byte> ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes(this.version));
            ret.Add(this.count);
            ret.Add(this.num_profile);
            ret.AddRange(BitConverter.GetBytes(this.reserved));
            // The first pass lays out offsets. tmp starts after the 8 fixed bytes plus (count + 1)
            // eight-byte entries, where the extra entry is name_offset and name_len. Example: two
            // elements of 100 and 50 bytes give tmp = 8 + 24 = 32, so their offsets are 32 and
            // 132, and name_offset is 182.
            uint tmp = (uint)ret.Count;
            tmp += (uint)((element.Count + 1) * 8);
            List<byte> name_data = new List<byte>();

            for (int i=0; i<element.Count;i++) {
                // Every element must hold data before writing; a null block stops the write with
                // no_data.
                if (element[i].data == null) {
                    throw new Exception("no_data");
                }
                element[i].offset = tmp;
                element[i].len = (uint)element[i].data.Length;
                tmp = tmp + element[i].len;
                if (IS_DEBUG)
                {
                    _log.log("element[i].offset=0x" + element[i].offset.ToString("X"));
                    _log.log("element[i].len___=0x" + element[i].len.ToString("X"));
                }
                for (int j=0; j<element[i].names.Length;j++) {
                    string name = element[i].names[j];
                    if (name != null) {
                        // The index is i * 10 + j stored in a byte, the encoding readName decodes.
                        // It round-trips only while j is below 4 and the sum fits in a byte.
                        byte item_index = (byte)(i * 10 + j);
                        byte[] name_utf8 = getNameBin(name);
                        name_data.Add(item_index);
                        // The length byte is at most 32, since getNameBin caps each name at
                        // MAX_LEN_NAME bytes.
                        name_data.Add((byte)name_utf8.Length);
                        name_data.AddRange(name_utf8);
                    }
                }
            }
            name_offset = tmp;
            name_len = (uint)name_data.Count;
            if (IS_DEBUG)
            {
                _log.log("name_offset=0x" + name_offset.ToString("X"));
                _log.log("name_len___=0x" + name_len.ToString("X"));
            }

            // The second pass emits the layout computed above: fixed fields, the per-element
            // entries, name_offset and name_len, the data blocks back to back, then the name
            // records.
            List<byte> ret1 = new List<byte>();
            ret1.AddRange(BitConverter.GetBytes(this.version));
            ret1.Add(this.count);
            ret1.Add(this.num_profile);
            ret1.AddRange(BitConverter.GetBytes(this.reserved));
            foreach (ANC_Param_Table_Element ele in this.element) {
                ret1.AddRange(BitConverter.GetBytes(ele.offset));
                ret1.AddRange(BitConverter.GetBytes(ele.len));
            }
            ret1.AddRange(BitConverter.GetBytes(this.name_offset));
            ret1.AddRange(BitConverter.GetBytes(this.name_len));

            foreach (ANC_Param_Table_Element ele in this.element) {
                ret1.AddRange(ele.data);
            }
            ret1.AddRange(name_data);
            if (IS_DEBUG) {
                _log.log("name_data=" + BitConverter.ToString(name_data.ToArray()));
            }
            return ret1;
        }
 
        /// <summary>
        /// Names shorter than 32 UTF-8 bytes are kept whole. Names of 32 bytes or more are cut to
        /// exactly 32 bytes, which can split a multi-byte character.
        /// </summary>
        private byte[] getNameBin(string name) {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(name);
            if (data.Length < ANC_File.MAX_LEN_NAME) {
                return data;
            }
            byte[] ret = new byte[ANC_File.MAX_LEN_NAME];
            for (int i=0;i<data.Length;i++) {
                if (i >= ret.Length) {
                    break;
                }
                ret[i] = data[i];
            }
            return ret;
        }
    }
}
