/*
 * Serializes a header_media_fs_t and wraps it in a finished image. The constructor writes the
 * structure through a BinaryWriter and aligns it to 4 bytes with 0xff fill. It then prepends one
 * of two header formats, chosen by is_code_format. Each path aligns the whole image again before
 * its CRC step. The result is left in image_data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.enum_struct;

namespace WeldaRex
{
    public class AudioDataWriter
    {
        public byte[] image_data;

        private LogBinMsg _log = LogBinMsg.getLog();

        public AudioDataWriter(header_media_fs_t fs, bool is_code_format, byte[] optional_data)
        {
            MemoryStream ms_writer = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms_writer);
            fs.write(writer);
            // The payload is turned into a List so the alignment helper can append fill bytes to
            // it.
            byte[] buffer = ms_writer.ToArray();

            List<byte> list = new List<byte>();
            list.AddRange(buffer);
            Utils.fourBytesAlignment(list, 4, 0xff);
            buffer = list.ToArray();

            List<byte> list_image = new List<byte>();

            if (is_code_format)
            {
                //write CODE image header
                fs_code_image_header_t CODE_image_header = fs_code_image_header_t.toDefault("IMGDATA");
                CODE_image_header._image_signature = BitConverter.ToUInt16(ImageSignature.Audio_Data, 0);
                // The length comes from the buffer after alignment, so it counts the fill bytes
                // but not the header.
                CODE_image_header._image_length = (uint)buffer.Length;
                if (optional_data == null)
                {
                    // With no caller data, a default optional block is built from a single entry.
                    // Its position comes from the header's _image_offset.
                    OptionalInformation opt_info = new OptionalInformation();
                    opt_info.addData(7, new byte[4]);
                    CODE_image_header._optional_data = opt_info.toBytes((int)CODE_image_header._image_offset, false);
                }
                else
                {
                    CODE_image_header._optional_data = optional_data;
                }


                list_image.AddRange(CODE_image_header.toBytes());
                list_image.AddRange(buffer);
                // Alignment runs again over header plus payload so that the CRC step sees the
                // final padded size.
                Utils.fourBytesAlignment(list_image, 4, 0xff);
                ImageStruct.computeCRC_IMG_CODE(list_image, true, false);
            }
            else
            {
                // Non-code images use a different header whose signature, version and format
                // fields are set here.
                img_header_data_t header_data = new img_header_data_t();
                header_data._signature = BitConverter.ToUInt32(Encoding.ASCII.GetBytes("PXDC"), 0);
                header_data._crc16 = 0;
                header_data.image_signature = BitConverter.ToUInt16(Encoding.ASCII.GetBytes("AD"), 0);
                header_data._image_version[0] = 1;
                header_data._image_version[1] = 1; 
                header_data.format_version = 3;
                header_data.image_length = (uint)buffer.Length;

                list_image.AddRange(header_data.toBytes());
                list_image.AddRange(buffer);
                Utils.fourBytesAlignment(list_image, 4, 0xff);
                ImageStruct.computeCRC_IMG_DATA(list_image, true);
            }

            // Only this line sets image_data, so it stays null until the constructor has run to
            // its end.
            image_data = list_image.ToArray();
        }
    }
}
