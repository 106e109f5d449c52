/*
 * Holds the magic byte tags of firmware images, which are four-byte header tags for code and data
 * images plus two-byte signatures for each kind of image. It converts between those two-byte
 * signatures and FileSystemTable.ImageName in both directions. testReadHeaderSignature uses the
 * header check and getImageName to print every image header it finds in a file.
 */
using System;
using System.IO;
using WeldaRex.enum_struct;

namespace WeldaRex
{
    public class ImageSignature
    {
        /// <summary>
        /// The four-byte tags that open an image header, compared as UInt32 by
        /// isStartWithImageHeader, isCodeImage and isDataImage.
        /// </summary>
        public static readonly byte[] IMAGE_CODE = { 0x50, 0x58, 0x41, 0x54 };

        public static readonly byte[] IMAGE_AWDC = { 0x41, 0x57, 0x44, 0x43 };

        public static readonly byte[] IMAGE_DATA = { 0x50, 0x58, 0x44, 0x43 };

        /// <summary>
        /// The two-byte signatures from here down are matched by getImageName against a header's
        /// _image_signature and returned by getImageSignature.
        /// </summary>
        public static readonly byte[] MCU_Code = { 0x4D, 0x43 };

        public static readonly byte[] DSP_Code = { 0x44, 0x43 };

        public static readonly byte[] DSP1_Dynamic_Code = { 0x44, 0x33 };

        public static readonly byte[] DSP_Parameter = { 0x44, 0x50 };

        public static readonly byte[] Audio_Data = { 0x41, 0x44 };


        public static readonly byte[] DSP2_Code = { 0x44, 0x32 };

        public static readonly byte[] MP = { 0x4D, 0x50 };

        public static readonly byte[] CUST_DATA = { 0x43, 0x54 };

        public static readonly byte[] CUST_0 = { 0x43, 0x30 };

        public static readonly byte[] CUST_1 = { 0x43, 0x31 };

        public static readonly byte[] CUST_2 = { 0x43, 0x32 };

        public static readonly byte[] CUST_3 = { 0x43, 0x33 };

        public static readonly byte[] MCU_XIP_Code = { 0x58, 0x50 };

        public static readonly byte[] AP_Code = { 0x41, 0x43 };

        public static readonly byte[] AP_Parameter = { 0x41, 0x50 };

        public static readonly byte[] ANC_Parameter = { 0x41, 0x4E };
        public static readonly byte[] OTA_Tmp = { 0x4F, 0x54 };
        public static readonly byte[] ROM = { 0x52, 0x4F }; 
        
        /// <summary>
        /// Loads the whole file and reads it in 16-byte steps. At each step whose first four bytes
        /// are a header tag, it rewinds and parses the header, then prints the offset, the image
        /// name, the version and the optional data. Any exception is only printed.
        /// </summary>
        public static void testReadHeaderSignature(String fn)
        {
            try
            {
                using (BinaryReader br = new BinaryReader(new MemoryStream(File.ReadAllBytes(fn))))
                {
                    while (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        long pos = br.BaseStream.Position;
                        // Near the end of the file fewer than 16 bytes may come back;
                        // isStartWithImageHeader returns false if there are fewer than four.
                        byte[] check = br.ReadBytes(16);
                        if (isStartWithImageHeader(check))
                        {
                            // The header is parsed from its first byte, and scanning resumes
                            // wherever that read leaves the stream.
                            br.BaseStream.Position = pos;
                            fs_code_image_header_t imgHeader = fs_code_image_header_t.read(br, true);
                            FileSystemTable.ImageName imgName = getImageName(imgHeader._image_signature);
                            Console.WriteLine("offset=0x" + pos.ToString("X") + "," + imgName);
                            Console.WriteLine("\timage_version=" + imgHeader.ToVersionString());
                            Console.WriteLine("\t" + imgHeader.optional_data);
                        }
                    }
                }
            }
            catch (Exception _e)
            {
                Console.WriteLine(_e.Message);
                Console.WriteLine(_e.StackTrace);
            }
        }

        /// <summary>
        /// 判斷起始值是否為image header
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static bool isStartWithImageHeader(byte[] buf)
        {
            // A null buffer, or one with fewer than four bytes, cannot hold a tag, so the result
            // is false.
            if (buf == null || buf.Length < IMAGE_CODE.Length)
            {
                return false;
            }
            // The buffer and the tags are converted the same way, so the byte order of the machine
            // does not change the result.
            UInt32 uint32 = BitConverter.ToUInt32(buf, 0);
            if (BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0) == uint32)
            {
                return true;
            }
            else if (BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0) == uint32)
            {
                return true;
            }
            else if (BitConverter.ToUInt32(ImageSignature.IMAGE_DATA, 0) == uint32)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The IMAGE_CODE and IMAGE_AWDC tags both count as code images; isStartWithImageHeader
        /// also accepts the data tag.
        /// </summary>
        public static bool isCodeImage(UInt32 signature)
        {
            return BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0) == signature || BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0) == signature;
        }


        public static bool isDataImage(UInt32 signature)
        {
            return BitConverter.ToUInt32(ImageSignature.IMAGE_DATA, 0) == signature;
        }

        /// <summary>
        /// Maps a header's 16-bit signature to an image name. The pairings are not matched by name:
        /// DSP2_Code gives DHA_CODE and CUST_2 gives HA_Parameter, and getImageSignature maps these
        /// back the same way.
        /// </summary>
        public static FileSystemTable.ImageName getImageName(UInt16 image_signature)
        {
            // GetBytes uses the machine's byte order, which matches how the header value was
            // formed from two bytes on the same machine.
            byte[] chk = BitConverter.GetBytes(image_signature);
            if (Utils.isSame(chk, ImageSignature.MCU_Code))
            {
                return FileSystemTable.ImageName.MCU_CODE;
            }
            else if (Utils.isSame(chk, ImageSignature.DSP_Code))
            {
                return FileSystemTable.ImageName.DSP_CODE;
            }
            else if (Utils.isSame(chk, ImageSignature.DSP2_Code))
            {
                return FileSystemTable.ImageName.DHA_CODE;
            }
            else if (Utils.isSame(chk, ImageSignature.CUST_DATA))
            {
                return FileSystemTable.ImageName.CUST_DEFAULT;
            }
            else if (Utils.isSame(chk, ImageSignature.DSP_Parameter))
            {
                return FileSystemTable.ImageName.DSP_PARAM;
            }
            else if (Utils.isSame(chk, ImageSignature.MP))
            {
                return FileSystemTable.ImageName.MP_DATA;
            }
            else if (Utils.isSame(chk, ImageSignature.Audio_Data))
            {
                return FileSystemTable.ImageName.AUDIO_DATA;
            }
            else if (Utils.isSame(chk, ImageSignature.CUST_0))
            {
                return FileSystemTable.ImageName.Customer0;
            }
            else if (Utils.isSame(chk, ImageSignature.CUST_1))
            {
                return FileSystemTable.ImageName.Customer1;
            }
            else if (Utils.isSame(chk, ImageSignature.CUST_2))
            {
                return FileSystemTable.ImageName.HA_Parameter;
            }
            else if (Utils.isSame(chk, ImageSignature.CUST_3))
            {
                return FileSystemTable.ImageName.Customer3;
            }
            else if (Utils.isSame(chk, ImageSignature.MCU_XIP_Code))
            {
                return FileSystemTable.ImageName.MCU_XIP_Code;
            }
            else if (Utils.isSame(chk, ImageSignature.AP_Code))
            {
                return FileSystemTable.ImageName.AP_Code;
            }
            else if (Utils.isSame(chk, ImageSignature.AP_Parameter))
            {
                return FileSystemTable.ImageName.AP_Parameter;
            }
            else if (Utils.isSame(chk, ImageSignature.ANC_Parameter))
            {
                return FileSystemTable.ImageName.ANC_Parameter;
            }
            else if (Utils.isSame(chk, ImageSignature.DSP1_Dynamic_Code))
            {
                return FileSystemTable.ImageName.DSP1_DYNAMIC_CODE;
            }
            else if (Utils.isSame(chk, ImageSignature.ROM))
            {
                return FileSystemTable.ImageName.ROM;
            }
            // Any signature with no case above is UNKNOW. OTA_Tmp has no case here, so it also
            // comes back as UNKNOW even though getImageSignature returns a signature for it.
            return FileSystemTable.ImageName.UNKNOW;
        }

        /// <summary>
        /// Uses only the element's name; the rest of the FileElement is ignored.
        /// </summary>
        public static byte[] getImageSignature(FileSystemTable.FileElement fd)
        {
            return getImageSignature(fd.name);
        }

        /// <summary>
        /// The reverse of getImageName, plus OTA_Tmp. Names with no case here, UNKNOW among them,
        /// throw instead of returning a value.
        /// </summary>
        public static byte[] getImageSignature(FileSystemTable.ImageName imgName)
        {
            if (imgName == FileSystemTable.ImageName.MCU_CODE)
            {
                return ImageSignature.MCU_Code;
            }
            else if (imgName == FileSystemTable.ImageName.DSP_CODE)
            {
                return ImageSignature.DSP_Code;
            }
            else if (imgName == FileSystemTable.ImageName.DSP1_DYNAMIC_CODE)
            {
                return ImageSignature.DSP1_Dynamic_Code;
            }
            else if (imgName == FileSystemTable.ImageName.DSP_PARAM)
            {
                return ImageSignature.DSP_Parameter;
            }
            else if (imgName == FileSystemTable.ImageName.AUDIO_DATA)
            {
                return ImageSignature.Audio_Data;
            }
            else if (imgName == FileSystemTable.ImageName.DHA_CODE)
            {
                return ImageSignature.DSP2_Code;
            }
            else if (imgName == FileSystemTable.ImageName.MP_DATA)
            {
                return ImageSignature.MP;
            }
            else if (imgName == FileSystemTable.ImageName.CUST_DEFAULT)
            {
                return ImageSignature.CUST_DATA;
            }
            else if (imgName == FileSystemTable.ImageName.Customer0)
            {
                return ImageSignature.CUST_0;
            }
            else if (imgName == FileSystemTable.ImageName.Customer1)
            {
                return ImageSignature.CUST_1;
            }
            else if (imgName == FileSystemTable.ImageName.HA_Parameter)
            {
                return ImageSignature.CUST_2;
            }
            else if (imgName == FileSystemTable.ImageName.Customer3)
            {
                return ImageSignature.CUST_3;
            }
            else if (imgName == FileSystemTable.ImageName.MCU_XIP_Code)
            {
                return ImageSignature.MCU_XIP_Code;
            }
            else if (imgName == FileSystemTable.ImageName.AP_Code)
            {
                return ImageSignature.AP_Code;
            }
            else if (imgName == FileSystemTable.ImageName.AP_Parameter)
            {
                return ImageSignature.AP_Parameter;
            }
            else if (imgName == FileSystemTable.ImageName.OTA_Tmp)
            {
                return ImageSignature.OTA_Tmp;
            }
            else if (imgName == FileSystemTable.ImageName.ANC_Parameter)
            {
                return ImageSignature.ANC_Parameter;
            }
            else if (imgName == FileSystemTable.ImageName.ROM)
            {
                return ImageSignature.ROM;
            }
            throw new Exception("unknow_image=" + imgName);
        }
    }
}
