/*
 * Assembles one full flash image from named component images. Callers register images with
 * putImage, and a later image with the same name replaces the earlier one. build then picks a file
 * system table layout from the project id, part id and eco, and writes the table and each
 * registered image into a 0xff-filled buffer at the table's offsets. It then puts a header
 * carrying a CRC16 of that buffer in front of it. Each build replaces _fst with the layout it
 * chose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.mmi_db.dao;
using WeldaRex.mmi_util;
using WeldaRex.ota_rd;
namespace WeldaRex.enum_struct
{
    public class BuilderFullImage
    {
        public FileSystemTable _fst;
        public byte _eco;
        public byte _project_id;
        public button_setting_s _bss;
        public MMI_LED _mmi_LED;
        public MMI_LEDV2 _mmi_LEDV2;
        public MMI_LEDV3 _MMI_LEDV3;
        public gpio.IO_MUX_SETTING _IO_MUX_SETTING;
        public DongleState _DongleState;

        public byte[] updateBitMap = new byte[] { 0xff, 0xff, 0xff, 0xff };

        public Dictionary<FileSystemTable.ImageName, ReadImageFile.ImageInfo> _dicImageData =
            new Dictionary<FileSystemTable.ImageName, ReadImageFile.ImageInfo>();
        public void putImage(FileSystemTable.ImageName name, ReadImageFile.ImageInfo ii)
        {
            _dicImageData[name] = ii;
        }
        /// <summary>
        /// Throws when no MCU_CODE image is registered; otherwise the result depends only on that
        /// image's image_version.
        /// </summary>
        public bool isImageFormatAWDC()
        {
            if (!_dicImageData.ContainsKey(FileSystemTable.ImageName.MCU_CODE))
            {
                throw new Exception("MCU not found");
            }
            return VersionCheckUtil.isImageFormatAWDC(_dicImageData[FileSystemTable.ImageName.MCU_CODE].image_version);
        }

        public void putImage(FileSystemTable.ImageName name, byte[] data)
        {
            ReadImageFile.ImageInfo ii = new ReadImageFile.ImageInfo();
            ii.name = name;
            ii.data = data;
            _dicImageData[name] = ii;
        }

        public bool isImageFormatV6()
        {
            if (!_dicImageData.ContainsKey(FileSystemTable.ImageName.MCU_CODE))
            {
                throw new Exception("MCU Code Image not found");
            }
            return VersionCheckUtil.isImageFormatAWDC(_dicImageData[FileSystemTable.ImageName.MCU_CODE].image_version);
        }

        public byte[] build(byte part_id)
        {
            FullImageHeader fih = new FullImageHeader();
            fih._pa = part_id;
            fih._eco = _eco;
            fih._project_id = _project_id;
            // 279c projects use the 1M table when flash_size is 0 and the 2M table for 16Mb, and
            // throw on any other size. 281c and its dongle use the 2M table for 16Mb and the 1M
            // table otherwise. Other 281 projects use the ANC 1M table for ANC part numbers and
            // the plain 1M table otherwise. All remaining projects get the 8Mb 267 table.
            if (VersionCheckUtil.is279cproject(_project_id))
            {
                ProductInfo pi = ProductInfo.getProductInfo(_project_id, part_id, _eco);
                if (pi.flash_size == 0)
                {
                    _fst = FileSystemTable.createFileSysteTable279_1M();
                }
                else if (pi.flash_size == FlashSize.flash_size_16Mb)
                {
                    _fst = FileSystemTable.createFileSysteTable279_2M();
                }
                else
                {
                    throw new Exception("not_support_flash_size");
                }
            }
            else if (VersionCheckUtil.is281project(_project_id))
            {
                if (_project_id == C_PROJECT.project_id_281c || _project_id == C_PROJECT.project_id_281c_dongle)
                {
                    if (ProductInfo.getProductInfo(_project_id, part_id, _eco).flash_size == FlashSize.flash_size_16Mb)
                    {
                        _fst = FileSystemTable.createFileSysteTable281C_2M();
                    }
                    else
                    {
                        _fst = FileSystemTable.createFileSysteTable281C_1M();
                    }
                }
                else if (VersionCheckUtil.is281AncPartNumber(part_id))
                {
                    _fst = FileSystemTable.createFileSysteTable281_1M_ANC();
                }
                else
                {
                    _fst = FileSystemTable.createFileSysteTable281_1M();
                }
            }
            else
            {
                _fst = FileSystemTable.createFileSysteTable267(FlashSize.flash_size_8Mb);
            }

            byte[] flash_image = new byte[_fst.flash_size];
            for (int i = 0; i < flash_image.Length; i++)
            {
                flash_image[i] = 0xff;
            }
            byte[] fst_data = _fst.toBinary();
            int startOffset = 0;

            // The table binary starts at byte 4, so bytes 0 to 3 stay 0xff; since startOffset is
            // 0, element offsets are positions in the buffer.
            Array.Copy(fst_data, 0, flash_image, startOffset + 4, fst_data.Length);

            // Elements with no registered image stay 0xff, images whose name matches no element
            // are ignored, and invalid elements are skipped even when data exists for them.
            foreach (FileSystemTable.FileElement fe in _fst.toFileElements())
            {
                if (_dicImageData.ContainsKey(fe.name))
                {
                    var imgData = _dicImageData[fe.name].data;
                    if (fe.isValid())
                    {
                        try
                        {
                            // An image larger than its element's reserved size stops the whole
                            // build, for example 70000 bytes for a 65536-byte element.
                            if (imgData.Length > fe.size)
                            {
                                throw new Exception("image_size exceed fst size,"+fe.ToString());
                            }
                            int offset = startOffset + (int)fe.offset;
                            Array.Copy(imgData, 0, flash_image, offset, imgData.Length);
                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                    }

                }
            }
            // The CRC16 covers the whole flash buffer including its 0xff filler, and it is stored
            // before computeCRC so that call sees it.
            fih._crc16_image = Crc16.ComputeCRC16(flash_image);
            fih.computeCRC();

            List<byte> rett = new List<byte>();
            rett.AddRange(fih.toImageData());
            rett.AddRange(flash_image);
            // With encryption on, header and flash data are passed as one array to
            // Utils.zipEntryptBytes, and only its result is returned.
            if (FunctionFlag.IS_ENCRYPTION_IMAGE)
            {
                return Utils.zipEntryptBytes(rett.ToArray());
            }
            else
            {
                return rett.ToArray();
            }

        }
    }
}
