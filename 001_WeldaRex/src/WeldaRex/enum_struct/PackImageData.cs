/*
 * Builds binary image buffers. packFullImage gets a project id from the chip id, parses the raw
 * buffer with ReadImageFile and returns the bytes it builds. For 279c and 281 chips it first
 * resets the header from the MCU code image's version. packHeaderBody pads the body, stores its
 * length in the header, prepends the header bytes, applies a CRC chosen by header kind, converts
 * some older formats, and pads the whole buffer at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.mmi_db.dao;
using WeldaRex.ota_rd;

namespace WeldaRex.enum_struct
{
    public class PackImageData
    {
        public static List<byte> packFullImage(byte pa_no, byte eco, uint chip_id, List<byte> listBuf)
        {
            //芯片类型，根据chip_id来判断，不再以UI界面的来选择版本
            byte project_id = PartNameUtil.getProjectId(chip_id);

            ReadImageFile rd = new ReadImageFile();
            rd.initFullImageHeader(pa_no, eco, project_id);
            rd.read(listBuf.ToArray());

            // The buffer is parsed once with the chip-derived id. For these two projects only the
            // header is re-initialised, using the project id taken from the MCU_CODE image
            // version, and this happens only if that image is present.
            if (project_id == C_PROJECT.project_id_279c || project_id == C_PROJECT.project_id_281)
            {
                ReadImageFile.ImageInfo img_info = rd.getImageInfo(FileSystemTable.ImageName.MCU_CODE);
                if (img_info != null)
                {
                    project_id = VersionCheckUtil.toProjectId(img_info.image_version);
                    rd.initFullImageHeader(pa_no, eco, project_id);
                }
            }


            byte[] buf = rd.build(true, true);
            List<byte> bufList = new List<byte>();
            bufList.AddRange(buf);
            return bufList;
        }

        /// <summary>
        /// Throws when the header is null. image_length is set after the body is padded, so it
        /// counts any bytes the alignment adds.
        /// </summary>
        public static List<byte> packHeaderBody(img_header_data_t img_header, List<byte> listBody)
        {
            if (img_header == null)
            {
                throw new Exception("No data");
            }
            if (img_header.code_header != null)
            {
                if (img_header.code_header._image_version_PRJ == 2
                    || img_header.code_header._image_version_PRJ == 3
                    || img_header.code_header._image_version_PRJ == 4
                    || img_header.format_version == VersionCheckUtil.FORMAT_VERSION_CRC32)
                {
                    // DSP parameter images are padded with 0x00 and every other code image with
                    // 0xFF.
                    if (img_header.code_header._image_signature == BitConverter.ToUInt16(ImageSignature.DSP_Parameter, 0))
                    {
                        Utils.fourBytesAlignment(listBody, 4, 0x00);
                    }
                    else
                    {
                        Utils.fourBytesAlignment(listBody, 4, 0xFF);
                    }
                }
            }

            img_header.image_length = (uint)listBody.Count;

            List<byte> sendListBuf = new List<byte>();
            sendListBuf.AddRange(img_header.toBytes());
            sendListBuf.AddRange(listBody);
            // A header without code_header gets the data CRC. Otherwise the code CRC is applied
            // first, then PRJ 2 to 4 images whose version is not CRC32 are rewritten by
            // toV4FormatV5. The final alignment comes after both steps, so it also covers the
            // converted buffer.
            if (img_header.code_header == null)
            {
                ImageStruct.computeCRC_IMG_DATA(sendListBuf, true);
            }
            else
            {
                ImageStruct.computeCRC_IMG_CODE(sendListBuf, true, false);

                if (img_header.code_header._image_version_PRJ == 2 || img_header.code_header._image_version_PRJ == 3 || img_header.code_header._image_version_PRJ == 4)
                {
                    if (img_header.code_header._version != VersionCheckUtil.FORMAT_VERSION_CRC32)
                    {
                        byte[] update_buf = ImageLenFourByteAlignment.toV4FormatV5(sendListBuf.ToArray());
                        sendListBuf.Clear();
                        sendListBuf.AddRange(update_buf);
                    }
                }
            }

            Utils.fourBytesAlignment(sendListBuf, 4, 0xFF);

            return sendListBuf;
        }
    }
}
