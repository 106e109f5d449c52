/*
 * Rewrites a buffer holding exactly one image, parsed with ReadImageFile, so it carries a code
 * image header and a body length aligned to a given byte count. The code CRC is recomputed after
 * each rewrite. Inputs already in the wanted form come back as the same list, and inputs with zero
 * or several images throw. toV4FormatV5 chains the body alignment with a second CRC pass and a
 * final alignment of the whole buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.ota_rd;

namespace WeldaRex.enum_struct
{
    public class ImageLenFourByteAlignment
    {
        public static List<byte> changeToCodeHeaderImage(List<byte> list)
        {
            ReadImageFile rif = new ReadImageFile(list.ToArray(), false);
            if (rif._listImageInfo.Count != 1)
            {
                throw new Exception("not_single_image");
            }
            if (rif._listImageInfo[0]._code_image_header != null)
            {
                return list;
            }

            img_header_data_t ihd = null;
            byte[] code_image_binary = null;
            using (MemoryStream ms = new MemoryStream(list.ToArray()))
            {
                BinaryReader br = new BinaryReader(ms);
                ihd = img_header_data_t.read(br);
                // The body length comes from the old header's image_length; if fewer bytes remain,
                // the new header length follows the bytes actually read.
                code_image_binary = br.ReadBytes((int)ihd.image_length);
            }

            fs_code_image_header_t fcih = fs_code_image_header_t.toDefault("IMGDATA");
            fcih._image_signature = ihd.image_signature;
            fcih._image_length = (uint)code_image_binary.Length;
            OptionalInformation oi = new OptionalInformation();
            oi.addData(0x07, BitConverter.GetBytes((int)(0)));
            fcih._optional_data = oi.toBytes((int)fcih._image_offset);
            List<byte> rett = new List<byte>();
            rett.AddRange(fcih.toBytes());
            rett.AddRange(code_image_binary);

            // The CRC is computed before the final alignment call, so any bytes that call appends
            // come after the checksummed data.
            ImageStruct.computeCRC_IMG_CODE(rett, true);
            Utils.fourBytesAlignment(rett);

            return rett;
        }

        public static byte[] toV4FormatV5(byte[] data)
        {
            List<byte> lbff = new List<byte>();
            lbff.AddRange(data);
            List<byte> lbffGenReturn = ImageStruct.computeCRC_IMG_CODE(fourBytesAlignment(lbff, 4), true, true);
            Utils.fourBytesAlignment(lbffGenReturn);
            return lbffGenReturn.ToArray();
        }

        public static List<byte> fourBytesAlignment(List<byte> list, int alignment = 4)
        {
            ReadImageFile rif = new ReadImageFile(list.ToArray(), false);
            if (rif._listImageInfo.Count != 1)
            {
                throw new Exception("not_single_image");
            }
            ReadImageFile.ImageInfo ii = rif._listImageInfo[0];
            if (ii._code_image_header == null)
            {
                throw new Exception("not_code_image_header");
            }
            // Returns the input unchanged when the header length is already a multiple of
            // alignment, for example 1024 with alignment 4.
            if (ii._code_image_header._image_length % alignment == 0)
            {
                return list;
            }
            fs_code_image_header_t fcih;
            byte[] body;
            // The body is read from the parsed image's data, not from list, and only header and
            // body are written back.
            using (MemoryStream ms = new MemoryStream(ii.data))
            {
                BinaryReader br = new BinaryReader(ms);
                fcih = fs_code_image_header_t.read(br);
                int l = (int)fcih._image_length;
                body = br.ReadBytes(l);
                Console.WriteLine("br.BaseStream.Position=" + br.BaseStream.Position+","+br.BaseStream.Length);
                List<byte> lb = new List<byte>();
                lb.AddRange(body);
                Utils.fourBytesAlignment(lb, alignment);
                body = lb.ToArray();
            }
            //数据的四字节对齐
            int len1 = body.Length;
            // If padding left the body length unchanged, the input is returned as it is.
            if (len1 == fcih._image_length)
            {
                return list;
            }
            Console.WriteLine("ImageLenFourByteAlignment="+fcih._image_length+"->"+len1);

            // The length is updated before the header is serialized, so the header and the
            // recomputed CRC describe the padded body; a body padded from 1001 to 1004 bytes gets
            // image_length 1004.
            fcih._image_length = (uint)len1;
            List<byte> listData = new List<byte>();
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(fcih.toBytes());
                bw.Write(body);
                listData.AddRange(ms.ToArray());
            }
            listData = ImageStruct.computeCRC_IMG_CODE(listData, true);
            return listData;
        }

    }
}
