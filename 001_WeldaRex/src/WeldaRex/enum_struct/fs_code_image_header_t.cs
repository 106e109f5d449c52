using System;
using System.IO;
using System.Text;

namespace WeldaRex.enum_struct
{
    /// <summary>
    /// 48-byte code image header, little-endian, followed by _image_offset bytes of optional data
    /// and _image_length bytes of body. Bytes 0-15 hold the signature and the checksums and are
    /// left out of the header checksum, which covers bytes 16 to the end of the optional data.
    /// <code>
    ///  0 signature "PXAT" (or "AWDC")   4 _size (48)              6 _image_signature
    ///  8 _version (5 = CRC32 sums)     10 _image_crc16 (copy of the body sum in CRC32 format)
    /// 12 _image_encrypt_config          14 _crc16 (header sum)
    /// 16 uuid, 8 bytes ASCII           24 image version PRJ, MAIN, SUB, HWAIF, CT_DATA, RESOURCE
    /// 30 _rsvd8 (encryption marker)    31 reserved
    /// 32 _image_offset                  36 _image_length          40 _mic
    /// 44 reserved                       46 _image_encrypt_crc16 (body sum)
    /// </code>
    /// </summary>
    public class fs_code_image_header_t
    {
        public const uint struct_len = 48;

        public uint _signature = BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0);
        public uint _size = struct_len;
        public ushort _image_signature;
        public ushort _version;
        public ushort _image_crc16;
        public ushort _image_encrypt_config;
        public ushort _crc16;
        public byte[] _uuid = new byte[8];
        public byte _image_version_PRJ;
        public byte _image_version_MAIN;
        public byte _image_version_SUB;
        public byte _image_version_HWAIF;
        public byte _image_version_CT_DATA;
        public byte _image_version_RESOURCE;
        public byte _rsvd8;
        public byte _rsvd8_2;
        public uint _image_offset;
        public uint _image_length;
        public uint _mic;
        public ushort _rsvd16;
        public ushort _image_encrypt_crc16;

        public byte[] _optional_data = new byte[0];

        /// <summary>Header, optional data and body as read from a file or built for writing.</summary>
        public byte[] image_data;

        /// <summary>Display text of the optional data and its entry 7, set when they are read.</summary>
        public string optional_data = "";
        public uint customer_version;

        public static fs_code_image_header_t toDefault(string uuid)
        {
            var h = new fs_code_image_header_t();
            h.setUUID(uuid);
            h._version = 4;
            h._image_offset = 16;
            h._optional_data = new byte[16];
            return h;
        }

        public static fs_code_image_header_t read(BinaryReader br)
        {
            return read(br, true);
        }

        /// <summary>
        /// Reads the header; with read_optional_data the _image_offset bytes after it as well.
        /// Throws "not_code_image" when the signature is not a code header's.
        /// </summary>
        public static fs_code_image_header_t read(BinaryReader br, bool read_optional_data)
        {
            var h = new fs_code_image_header_t();
            h._signature = br.ReadUInt32();
            if (h._signature != BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0)
                && h._signature != BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0))
            {
                throw new Exception("not_code_image");
            }
            h._size = br.ReadUInt16();
            h._image_signature = br.ReadUInt16();
            h._version = br.ReadUInt16();
            h._image_crc16 = br.ReadUInt16();
            h._image_encrypt_config = br.ReadUInt16();
            h._crc16 = br.ReadUInt16();
            h._uuid = br.ReadBytes(8);
            h._image_version_PRJ = br.ReadByte();
            h._image_version_MAIN = br.ReadByte();
            h._image_version_SUB = br.ReadByte();
            h._image_version_HWAIF = br.ReadByte();
            h._image_version_CT_DATA = br.ReadByte();
            h._image_version_RESOURCE = br.ReadByte();
            h._rsvd8 = br.ReadByte();
            h._rsvd8_2 = br.ReadByte();
            h._image_offset = br.ReadUInt32();
            h._image_length = br.ReadUInt32();
            h._mic = br.ReadUInt32();
            h._rsvd16 = br.ReadUInt16();
            h._image_encrypt_crc16 = br.ReadUInt16();
            if (read_optional_data)
            {
                h._optional_data = br.ReadBytes((int)h._image_offset);
                var oi = new OptionalInformation(h._optional_data, false);
                h.optional_data = oi.display_text;
                h.customer_version = oi.getCustomerVersion();
            }
            return h;
        }

        /// <summary>Header and optional data; the optional data is padded with zeros to _image_offset.</summary>
        public byte[] toBytes()
        {
            byte[] opt = _optional_data ?? new byte[0];
            if (opt.Length > _image_offset)
            {
                _image_offset = (uint)opt.Length;
            }
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(_signature);
            bw.Write((ushort)_size);
            bw.Write(_image_signature);
            bw.Write(_version);
            bw.Write(_image_crc16);
            bw.Write(_image_encrypt_config);
            bw.Write(_crc16);
            byte[] uuid = new byte[8];
            Array.Copy(_uuid, uuid, Math.Min(8, _uuid.Length));
            bw.Write(uuid);
            bw.Write(getImageVersion());
            bw.Write(_rsvd8);
            bw.Write(_rsvd8_2);
            bw.Write(_image_offset);
            bw.Write(_image_length);
            bw.Write(_mic);
            bw.Write(_rsvd16);
            bw.Write(_image_encrypt_crc16);
            bw.Write(opt);
            bw.Write(new byte[_image_offset - opt.Length]);
            return ms.ToArray();
        }

        /// <summary>Header, optional data and body.</summary>
        public uint total_length
        {
            get { return _size + _image_offset + _image_length; }
        }

        /// <summary>Encrypted by the crypto tool (CPT_Image marks byte 30 with 236).</summary>
        public bool isCPT()
        {
            return _rsvd8 == 236;
        }

        /// <summary>The header carries the signature of the slot it was read from and fits in it.</summary>
        public bool isImageCodeOK(FileSystemTable.FileElement fd)
        {
            return _image_signature == BitConverter.ToUInt16(ImageSignature.getImageSignature(fd), 0)
                && total_length <= fd.size;
        }

        public bool is_AP_Table_Image()
        {
            return getUUID().Equals(ap.AP_Element_Table.UUID_Name.TABL.ToString())
                && (_image_signature == BitConverter.ToUInt16(ImageSignature.AP_Code, 0)
                    || _image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter, 0));
        }

        /// <summary>Sets the six version bytes PRJ, MAIN, SUB, HWAIF, CT_DATA, RESOURCE.</summary>
        public void changeImageVersion(byte[] v)
        {
            if (v.Length != 6) throw new Exception("image_version_length_should_be_6=" + Utils.toVersionText(v));
            _image_version_PRJ = v[0];
            _image_version_MAIN = v[1];
            _image_version_SUB = v[2];
            _image_version_HWAIF = v[3];
            _image_version_CT_DATA = v[4];
            _image_version_RESOURCE = v[5];
        }

        /// <summary>Version, optional data text and sums, one a line (as ImageInfo shows them).</summary>
        public string getVersionOptionalData()
        {
            var sb = new StringBuilder(ToVersionString());
            if (optional_data != null && optional_data.Trim().Length > 0) sb.Append(Environment.NewLine).Append(optional_data.Trim());
            sb.Append(Environment.NewLine).Append(toCrcStr());
            return sb.ToString();
        }

        public string getUUID()
        {
            return Utils.getASCII(_uuid);
        }

        public void setUUID(string uuid)
        {
            _uuid = new byte[8];
            byte[] b = Encoding.ASCII.GetBytes(uuid);
            Array.Copy(b, _uuid, Math.Min(8, b.Length));
        }

        public byte[] getImageVersion()
        {
            return new byte[] { _image_version_PRJ, _image_version_MAIN, _image_version_SUB, _image_version_HWAIF, _image_version_CT_DATA, _image_version_RESOURCE };
        }

        public string ToVersionString()
        {
            return Utils.toVersionText(getImageVersion());
        }

        public string toCrcStr()
        {
            return "0x" + _crc16.ToString("X4") + "_0x" + _image_encrypt_crc16.ToString("X4");
        }

        public override string ToString()
        {
            return "uuid=" + getUUID() + ",sig=0x" + _image_signature.ToString("X4") + ",version=" + ToVersionString()
                + ",format=" + _version + ",offset=" + _image_offset + ",length=" + _image_length + ",crc=" + toCrcStr();
        }
    }
}
