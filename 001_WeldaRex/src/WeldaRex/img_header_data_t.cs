using System;
using System.IO;
using WeldaRex.enum_struct;

namespace WeldaRex
{
    /// <summary>
    /// Header of a data image. The 16-byte data format, little-endian:
    /// <code>
    ///  0 signature "PXDC"   4 format_version   6 _crc16 (over bytes 8 to the end of the body)
    ///  8 image_signature   10 _image_version, 2 bytes   12 image_length (body bytes)
    /// </code>
    /// A data image in code format starts with a code header ("PXAT") instead; it is then held in
    /// code_header and the fields above mirror it.
    /// </summary>
    public class img_header_data_t
    {
        public const int DATA_HEADER_LENGTH = 16;

        public uint _signature = BitConverter.ToUInt32(ImageSignature.IMAGE_DATA, 0);
        public ushort format_version;
        public ushort _crc16;
        public ushort image_signature;
        public byte[] _image_version = new byte[2];
        public uint image_length;

        public fs_code_image_header_t code_header;

        public static img_header_data_t toDefault()
        {
            var t = new img_header_data_t();
            t.format_version = 1;
            t._image_version = new byte[] { 1, 1 };
            return t;
        }

        public static img_header_data_t read(BinaryReader br)
        {
            var t = new img_header_data_t();
            long pos = br.BaseStream.Position;
            uint sig = br.ReadUInt32();
            br.BaseStream.Position = pos;
            if (sig == BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0) || sig == BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0))
            {
                t.code_header = fs_code_image_header_t.read(br, true);
                t._signature = sig;
                t.format_version = t.code_header._version;
                t._crc16 = t.code_header._crc16;
                t.image_signature = t.code_header._image_signature;
                t._image_version = new byte[] { t.code_header._image_version_PRJ, t.code_header._image_version_MAIN };
                t.image_length = t.code_header._image_length;
                return t;
            }
            t._signature = br.ReadUInt32();
            t.format_version = br.ReadUInt16();
            t._crc16 = br.ReadUInt16();
            t.image_signature = br.ReadUInt16();
            t._image_version = br.ReadBytes(2);
            t.image_length = br.ReadUInt32();
            return t;
        }

        public byte[] toBytes()
        {
            if (code_header != null)
            {
                code_header._image_length = image_length;
                return code_header.toBytes();
            }
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(_signature);
            bw.Write(format_version);
            bw.Write(_crc16);
            bw.Write(image_signature);
            bw.Write(_image_version, 0, 2);
            bw.Write(image_length);
            return ms.ToArray();
        }

        /// <summary>Bytes before the body.</summary>
        public int HeaderLength
        {
            get { return code_header != null ? (int)(code_header._size + code_header._image_offset) : DATA_HEADER_LENGTH; }
        }

        /// <summary>Header and body.</summary>
        public uint total_length
        {
            get { return (uint)HeaderLength + image_length; }
        }

        public string getVersionOptionalData()
        {
            if (code_header != null)
            {
                return code_header.getVersionOptionalData();
            }
            return ToVersionString() + Environment.NewLine + toCrcStr();
        }

        /// <summary>Bytes the data-format checksum covers: from byte 8 to the end of the body.</summary>
        public int getLengthCRC()
        {
            return DATA_HEADER_LENGTH - 8 + (int)image_length;
        }

        public bool isImageDataOK()
        {
            return code_header == null && _signature == BitConverter.ToUInt32(ImageSignature.IMAGE_DATA, 0);
        }

        /// <summary>Throws when the header's image signature is not the one of imgName.</summary>
        public void checkImageHeader(FileSystemTable.ImageName imgName)
        {
            ushort sig = code_header != null ? code_header._image_signature : image_signature;
            if (sig != BitConverter.ToUInt16(ImageSignature.getImageSignature(imgName), 0))
            {
                throw new Exception("image_signature_not_match=" + imgName);
            }
        }

        public string ToVersionString()
        {
            if (code_header != null)
            {
                return code_header.ToVersionString();
            }
            return Utils.toVersionText(_image_version);
        }

        public string toCrcStr()
        {
            if (code_header != null)
            {
                return code_header.toCrcStr();
            }
            return "0x" + _crc16.ToString("X4");
        }
    }
}
