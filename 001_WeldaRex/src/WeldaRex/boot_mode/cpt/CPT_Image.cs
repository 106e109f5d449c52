/*
 * Encrypts or decrypts a firmware image by streaming its body through a connected device in
 * 512-byte frames and rebuilding the image header around what the device returns. The constructor
 * and uncpt both parse the input with ReadImageFile, use only the first image found, and dispatch
 * on its name. MCU code is handled here by cpt or uncpt_mcu, while DSP and DHA code go to
 * Read_DSP_Code. For MCU code, when a second header follows the first image, the first header and
 * body are carried over untouched and only the second image is transformed. The device must be
 * switched into encrypt or decrypt mode with CMD_CRYPTO_TEST_ENABLE before any frame is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.boot_mode;
using WeldaRex.enum_struct;
using WeldaRex.ota_rd;

namespace WeldaRex.boot_mode.cpt
{
    public class CPT_Image
    {
        /// <summary>
        /// Marker stored in the header's _rsvd8 field; cpt rejects images that already carry it and
        /// uncpt_mcu rejects images that lack it.
        /// </summary>
        public const byte EncryptByte = 0xec;
        /// <summary>
        /// Mode arguments for dev.CMD_CRYPTO_TEST_ENABLE, selecting whether the following frames
        /// are encrypted or decrypted.
        /// </summary>
        public const byte CMD_ENCRYPT = 1;
        public const byte CMD_DECRYPT = 2;
        /// <summary>
        /// Holds the constructor's result: the complete transformed image, ready to be written out.
        /// </summary>
        public byte[] CPT_Data;

        /// <summary>
        /// All the work happens here; it throws if the data holds no image or if the first image is
        /// not MCU, DSP or DHA code.
        /// </summary>
        public CPT_Image(DevObjBootCmd dev, byte[] image_data)
        {
            ReadImageFile tt = new ReadImageFile(image_data, true);
            if (tt._listImageInfo.Count == 0)
            {
                throw new Exception("not_image_data");
            }
            ReadImageFile.ImageInfo imageInfo = tt._listImageInfo[0];
            Random random = new Random();
            // Next(2, 65536) yields 2 to 65535, so the cast to ushort never truncates. In the MCU
            // path the nonce is written into the header so that uncpt_mcu can reuse it; the
            // DSP/DHA path ignores it here.
            ushort NONCE = (ushort)random.Next(2, 65536);
            Console.WriteLine("NONCE======================0x" + NONCE.ToString("X"));

            switch (imageInfo.name)
            {
                case FileSystemTable.ImageName.MCU_CODE:
                    {
                        // Must come before cpt, because cpt sends frames assuming the device is
                        // already in encrypt mode with this nonce.
                        dev.CMD_CRYPTO_TEST_ENABLE(CPT_Image.CMD_ENCRYPT, NONCE);
                        CPT_Data = cpt(dev, imageInfo.data, NONCE);
                        break;
                    }
                case FileSystemTable.ImageName.DSP_CODE:
                case FileSystemTable.ImageName.DHA_CODE:
                    {
                        Read_DSP_Code t_dsp = new Read_DSP_Code(imageInfo.data);
                        CPT_Data = t_dsp.encrypt(dev);
                        break;
                    }
                default:
                    {
                        throw new Exception("not support=" + imageInfo.name.ToString());
                    }
            }
        }

        /// <summary>
        /// Parses the MCU header and body, sends the body through the device frame by frame, then
        /// rebuilds the header with the encryption marker, the nonce, the new length and a CRC of
        /// the plaintext.
        /// </summary>
        private byte[] cpt(DevObjBootCmd dev, byte[] data, ushort NONCE)
        {
            using (MemoryStream fs = new MemoryStream(data))
            {

                List<byte> hdr1_bytes = null;
                BinaryReader br = new BinaryReader(fs);
                fs_code_image_header_t t = fs_code_image_header_t.read(br, true);
                byte[] body = br.ReadBytes((int)t._image_length);

                // A second header exists only when the signature is MCU code and more than 16
                // bytes remain after the first body. In that case the first image is kept with
                // 0xff fill (alignment argument 16), and t and body are re-read from the second
                // header.
                if (t._image_signature == BitConverter.ToUInt16(ImageSignature.MCU_Code, 0) && br.BaseStream.Length - br.BaseStream.Position > 16)
                {
                    //裂变fw 存在header2
                    hdr1_bytes = new List<byte>();
                    hdr1_bytes.AddRange(t.toBytes());
                    hdr1_bytes.AddRange(body);
                    Utils.fourBytesAlignment(hdr1_bytes, 16, 0xff);
                    t = fs_code_image_header_t.read(br, true);
                    body = br.ReadBytes((int)t._image_length);
                }
                //检查与image形式
                if (t._version != VersionCheckUtil.FORMAT_VERSION_CRC32)
                {
                    throw new Exception("not_FORMAT_VERSION_5");
                }
                // Stops an image from being encrypted twice, which would make it impossible to
                // recover with a single decrypt pass.
                if (t._rsvd8 == CPT_Image.EncryptByte)
                {
                    throw new Exception("image_already_encrypt");
                }


                List<List<byte>> frame_mic = Utils.formBatch(body, 512, true);//每帧加密
                List<byte> mic = new List<byte>();

                List<byte> data_encrypt = new List<byte>();
                dev.IsLogTxRx = false;
                foreach (List<byte> send_item in frame_mic)
                {
                    // mic collects the plaintext frames before they are sent, so _mic ends up as a
                    // CRC of the unencrypted body.
                    mic.AddRange(send_item);//当做image_mic_code
                    //发送
                    data_encrypt.AddRange(dev.CMD_MORE_FRAME2_CPT(send_item.ToArray()));
                }
                // Transmit/receive logging is switched off for the bulk frame loop and switched
                // back on here.
                dev.IsLogTxRx = true;
                t._mic = Crc32.crc32_LSB16(mic.ToArray(), 0xffffffff);//设置字段

                body = data_encrypt.ToArray();

                t._rsvd8 = CPT_Image.EncryptByte;//加密字段
                t._image_encrypt_config = NONCE;
                // The length is taken from the device output rather than the input, because the
                // encrypted body's size is whatever the device returned.
                t._image_length = (uint)body.Length;
                Console.WriteLine("t._mic0=0x" + t._mic.ToString("X"));
                List<byte> new_image_data = new List<byte>();
                new_image_data.AddRange(t.toBytes());
                new_image_data.AddRange(body);


                // Runs only after every header field is final, so the computed CRC reflects the
                // finished header and body.
                new_image_data = ImageStruct.computeCRC_IMG_CODE(new_image_data, true, false);


                // When the image was split, the untouched first image is prepended; either way the
                // result is padded with 0xff using an alignment argument of 4.
                if (hdr1_bytes != null)
                {
                    List<byte> zz = new List<byte>();
                    zz.AddRange(hdr1_bytes);
                    zz.AddRange(new_image_data);
                    Utils.fourBytesAlignment(zz, 4, 0xff);
                    return zz.ToArray();
                }

                Utils.fourBytesAlignment(new_image_data, 4, 0xff);
                return new_image_data.ToArray();
            }
        }

        /// <summary>
        /// Static inverse of the constructor. It uses the same dispatch, but MCU code is decrypted
        /// back into a plain image.
        /// </summary>
        public static byte[] uncpt(DevObjBootCmd dev, byte[] image_data)
        {
            ReadImageFile tt = new ReadImageFile(image_data, true);
            if (tt._listImageInfo.Count == 0)
            {
                throw new Exception("not_image_data");
            }
            ReadImageFile.ImageInfo imageInfo = tt._listImageInfo[0];
            switch (imageInfo.name)
            {
                case FileSystemTable.ImageName.MCU_CODE:
                    {
                        return uncpt_mcu(dev, imageInfo.data);//解密为标准file
                    }
                case FileSystemTable.ImageName.DSP_CODE:
                case FileSystemTable.ImageName.DHA_CODE:
                    {
                        Read_DSP_Code t_dsp = new Read_DSP_Code(imageInfo.data);
                        return t_dsp.decrypt(dev);
                    }
                default:
                    {
                        throw new Exception("not_support=" + imageInfo.name.ToString());
                    }
            }
        }

        /// <summary>
        /// Mirrors cpt but requires the encryption marker, and it takes the nonce from the header
        /// instead of generating one.
        /// </summary>
        private static byte[] uncpt_mcu(DevObjBootCmd dev, byte[] image_data)
        {
            using (MemoryStream fs = new MemoryStream(image_data))
            {

                List<byte> hdr1_bytes = null;

                BinaryReader br = new BinaryReader(fs);
                fs_code_image_header_t t = fs_code_image_header_t.read(br, true);
                byte[] body = br.ReadBytes((int)t._image_length);

                if (t._image_signature == BitConverter.ToUInt16(ImageSignature.MCU_Code, 0) && br.BaseStream.Length - br.BaseStream.Position > 16)
                {
                    //裂变fw 存在header2
                    hdr1_bytes = new List<byte>();
                    hdr1_bytes.AddRange(t.toBytes());
                    hdr1_bytes.AddRange(body);
                    Utils.fourBytesAlignment(hdr1_bytes, 16, 0xff);
                    t = fs_code_image_header_t.read(br, true);
                    body = br.ReadBytes((int)t._image_length);
                }

                ///检查与image形式
                Console.WriteLine("br.BaseStream.Position=" + br.BaseStream.Position.ToString());
                Console.WriteLine("br.BaseStream.Length=" + br.BaseStream.Length.ToString());

                if (t._version != VersionCheckUtil.FORMAT_VERSION_CRC32)
                {
                    throw new Exception("not_FORMAT_VERSION_5");
                }
                if (t._rsvd8 != CPT_Image.EncryptByte)
                {
                    throw new Exception("not_Encrypt_image");
                }
                Console.WriteLine("_mic1=0x" + t._mic.ToString("X"));
                //body目前全密的
                ushort NONCE = t._image_encrypt_config;
                dev.CMD_CRYPTO_TEST_ENABLE(CPT_Image.CMD_DECRYPT, NONCE);

                List<List<byte>> frame_list = Utils.formBatch(body, 512, true);
                List<byte> data_decrypt = new List<byte>();
                dev.IsLogTxRx = false;
                foreach (List<byte> send_item in frame_list)
                {
                    //发送
                    data_decrypt.AddRange(dev.CMD_MORE_FRAME2_CPT(send_item.ToArray()));
                }
                dev.IsLogTxRx = true;
                body = data_decrypt.ToArray();
                Console.WriteLine("2_body.Length=" + body.Length.ToString());

                // The plaintext CRC is only printed, for comparison with the _mic1 value printed
                // above; a mismatch is not rejected.
                Console.WriteLine("_mic2=0x" + Crc32.crc32_LSB16(body, 0xffffffff).ToString("X"));
                // Resets the header to its unencrypted form: mic cleared, marker 0xff, nonce 0,
                // and the length set to the decrypted body.
                t._mic = 0;
                t._rsvd8 = 0xff;//加密字段
                t._image_encrypt_config = 0x0;//NONCE
                t._image_length = (uint)body.Length;

                List<byte> new_image_data = new List<byte>();
                new_image_data.AddRange(t.toBytes());
                new_image_data.AddRange(body);


                new_image_data = ImageStruct.computeCRC_IMG_CODE(new_image_data, true, false);

                // Re-reads the rebuilt header only to print its _image_encrypt_crc16; the parsed
                // header is not used afterwards.
                using (BinaryReader br2 = new BinaryReader(new MemoryStream(new_image_data.ToArray())))
                {
                    fs_code_image_header_t t2 = fs_code_image_header_t.read(br2, true);
                    Console.WriteLine("_image_encrypt_crc16=" + t2._image_encrypt_crc16.ToString("X"));
                }




                if (hdr1_bytes != null)
                {
                    List<byte> zz = new List<byte>();
                    zz.AddRange(hdr1_bytes);
                    zz.AddRange(new_image_data);
                    Utils.fourBytesAlignment(zz, 4, 0xff);
                    return zz.ToArray();
                }

                Utils.fourBytesAlignment(new_image_data, 4, 0xff);
                return new_image_data.ToArray();
            }
        }
    }
}
