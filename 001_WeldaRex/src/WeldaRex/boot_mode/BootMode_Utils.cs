using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.enum_struct;
using ExcelDataReader;

namespace WeldaRex.boot_mode
{
    public class BootMode_Utils
    {
        /// <summary>
        /// Position in this table is the code sent to the chip, so entries must never be reordered
        /// or removed; new rates go only at the end. "1200" is code 0 and "115200" is code 8.
        /// </summary>
        public static readonly string[] apUART_eBaudrate = new string[] { 
			"1200"
			,"2400"
			,"4800"
			,"9600"
			,"14400"
			,"19200"
			,"38400"
			,"57600"
			,"115200"
			,"117000"
			,"230400"
			,"460800"
			,"921600"
			,"1000000"
			,"1444400"
			,"1500000"
			,"1800000"
			,"1843200"
			,"2000000"
			,"3000000"
			,"3250000"

		}; 

        /// <summary>
        /// Matching is exact text, so "115200 " or "115,200" throws. With 21 entries the byte cast
        /// never overflows.
        /// </summary>
        public static byte getBaudRateIndex(string txt)
        {
            for (int i = 0; i < apUART_eBaudrate.Length; i++)
            {
                if (apUART_eBaudrate[i].Equals(txt))
                {
                    return (byte)i;
                }
            }
            throw new Exception("unknow_baud_rate=" + txt);
        }

        /// <summary>
        /// 因為 MAC 燒錄資料被更新，所以重讀四次 MAC 並嘗試使用 CRC16 驗證
        /// 如果IC裡面不存在CRC16快取，則採用 stock 模式不驗證MAC 
        /// </summary>
        /// <param name="crw"></param>
        /// <param name="chip_id"></param>
        /// <returns></returns>
        public static UInt16 readEfuseTable_crc16(ICommonRW crw, UInt32 chip_id)
        {
            List<UInt16> vector_crc = new List<UInt16>();
            // 檢查 4 次 , 如果重複就是表示 efuse 是穩定的
            for (int i = 0; i < 5; i++)
            {
                // Each pass is a full fuse read, so a stable table costs at least two reads.
                // Returns on the first CRC seen twice, even if the two matches are not back to
                // back.
                UInt16 crc = Crc16.ComputeCRC16(readEfuseTable(crw, chip_id));
                // 如果目前的 crc 跟某次的紀錄相同 , 就回傳 crc
                if (vector_crc.Contains(crc))
                {
                    LogBinMsg.getLog().log("readEfuseTable_crc16=0x" + crc.ToString("X") + ", i=" + i);
                    return crc;
                }
                vector_crc.Add(crc);
            }
            // Five reads with no repeated CRC give 0xFFFF. A real table whose CRC is 0xFFFF cannot
            // be told apart from this failure value.
            return UInt16.MaxValue;
        }

        public static byte[] readEfuseTable(ICommonRW crw, UInt32 chip_id)
        {

            // we must be turn on the Clock then we can read EfuseTable 
            crw.common_write_register_PMU(31, 0, 1, 2000);// always 2000ms
            // Chip versions C and G also need the MCU clock written before the fuse read.
            if (chip_id == VersionCheckUtil.CHIP_ID_VERSION_C || 
                chip_id == VersionCheckUtil.CHIP_ID_VERSION_G)
            {// in version C or G , we also turn on the MCU Clock
                crw.common_write_register_PMU(38, 0, 15, 2000);
            }

            // Register 30 is written with 64 and then written again with 64 at offset 64. This
            // order comes before the error clear in register 31 and before any address write.
            crw.common_write_register_PMU(30, 0,
            64, 2000);
            crw.common_write_register_PMU(30, 64,
            64, 2000);
            // Clear S_BL_ERROR.
            crw.common_write_register_PMU(31, 0, 224, 2000);
            // EFUSE_SIZE counts 16-bit words, not bytes. The result is 32 bytes, or 16 bytes on a
            // 281 chip.
            int EFUSE_SIZE = 16;
            if (VersionCheckUtil.is281(chip_id))
            {
                EFUSE_SIZE = EFUSE_SIZE / 2;
            }
            List<Byte> list = new List<byte>();
            // read every byte!
            for (UInt32 addr = 0; addr < EFUSE_SIZE; addr++)
            {
                // one address means two bytes , so addr must be double
                uint doublebyte_addr = (uint)(addr << 1);
                //  set the efuse addr 
                crw.common_write_register_PMU(31, doublebyte_addr, 30, 2000);

                // read one word from data fifo
                uint word = crw.common_read_register_PMU(32, 2000);

                // Bytes go into the list low byte first, so the CRC depends on this little-endian
                // order. A word 0x1234 adds 0x34 and then 0x12.
                byte low_byte = (byte)(word & 0xff);
                byte high_byte = (byte)(word >> 8 & 0xff);
                list.Add(low_byte);
                list.Add(high_byte);
            }
            return list.ToArray();
        }

        public static void checkImageVersionMatch(DutObj dut, WeldaRex.ota_rd.ReadImageFile rif)
        {
            // A PA of 0 in the image means it sets no PA, and the PA check is skipped.
            if (rif.PA != 0)
            {// 如果該 code 本身有設定 PA version 
                if (dut.BootDev.DevInfo.PA_No != rif.PA)
                {// DUT 硬體上的 PA type , 必須跟該 code 設定相同，否則就無法 work 
                    // A DUT PA_No of 0 or 1 passes against any image PA. Only other mismatched
                    // values throw.
                    if (!(dut.BootDev.DevInfo.PA_No == 0 || dut.BootDev.DevInfo.PA_No == 1))
                    {// 如果 DUT 並沒有設定 PA version  , 放行
                        throw new Exception("PA_NO_not_match");
                    }
                }
            }

            // check chip id is avaliable !
            UInt32 chip_id = dut.BootDev.DevInfo.ChipID;
            // Only C, G, 279, 281 and 327 chips pass. Any other chip ID stops here, before any
            // image is checked.
            if (!(chip_id == VersionCheckUtil.CHIP_ID_VERSION_C
                || chip_id == VersionCheckUtil.CHIP_ID_VERSION_G
                || VersionCheckUtil.is279(chip_id)
                || VersionCheckUtil.is281(chip_id)
                || VersionCheckUtil.is327(chip_id)
                ))
            {
                throw new Exception("not_support_chip_id=0x" + chip_id.ToString("X"));
            }

            // 檢查韌體的版本號碼是否正確
            foreach (var imageInfo in rif._listImageInfo)
            {
                // 檢查 MCU , DSP code version 是 hex 或是 daul 格式
                if ((imageInfo.name == FileSystemTable.ImageName.MCU_CODE ||
                    imageInfo.name == FileSystemTable.ImageName.DSP_CODE ||
                    imageInfo.name == FileSystemTable.ImageName.DHA_CODE))
                {
                    // 檢查 code 內的 version 號碼是 C 或 G , 必須跟 Chip ID 相符
                    if (!VersionCheckUtil.isChipIdMCUCodeMatch(chip_id, imageInfo.image_version))
                    {
                        throw new Exception(imageInfo.name.ToString() + " version and this Chip not match\r\n Version : " + imageInfo.image_version);
                    }
                }

                // 檢查 image header , mable 為舊版的 header , FileSystemTable 為新版的 header , 屬性 mable 必須跟 Chip ID 相符
                if ((imageInfo.name == FileSystemTable.ImageName.CUST_DEFAULT ||
                    imageInfo.name == FileSystemTable.ImageName.DSP_PARAM ||
                    imageInfo.name == FileSystemTable.ImageName.MP_DATA ||
                    imageInfo.name == FileSystemTable.ImageName.AUDIO_DATA ||
                    imageInfo.name == FileSystemTable.ImageName.Customer0))
                {
                    // The data images must use the header format the chip expects. Code images are
                    // checked by version only, and the two groups share no image names.
                    if (VersionCheckUtil.isImageFormatAWDC(chip_id) != imageInfo.is_code_format)
                    {
                        string errmsg = imageInfo.name.ToString() + " header format and DUT Chip ID not match" + Environment.NewLine;
                        errmsg += "Chip ID : 0x" + chip_id.ToString("X") + Environment.NewLine;
                        errmsg += imageInfo.name.ToString() + " header format : " + (imageInfo.is_code_format ? "NEW" : "OLD") + " " + Environment.NewLine;
                        throw new Exception(errmsg);
                    }
                }

                // FORMAT_VESRION 禁止使用 v1,v2,v3,v4 格式，必須使用 v5(CRC32) 格式 
                if (VersionCheckUtil.is279(chip_id) || VersionCheckUtil.is281(chip_id) || VersionCheckUtil.is327(chip_id))
                {
                    // On 279, 281 and 327 chips every image in the file must be V5, including code
                    // images.
                    if (imageInfo.format_version != VersionCheckUtil.FORMAT_VERSION_CRC32)
                    {
                        throw new Exception("279 chip , image format version must V5 \r\n" + imageInfo.name.ToString() + ", format_version=" + imageInfo.format_version);
                    }
                }

            }
        }

        /// <summary>
        /// Returns at most one ImageInfo per image name. A later table entry with the same name
        /// replaces the earlier one.
        /// </summary>
        public static Dictionary<FileSystemTable.ImageName, WeldaRex.ota_rd.ReadImageFile.ImageInfo> readAllImage(DutObj dev)
        {
            Dictionary<FileSystemTable.ImageName, WeldaRex.ota_rd.ReadImageFile.ImageInfo> dic_imageInfos = new Dictionary<FileSystemTable.ImageName, WeldaRex.ota_rd.ReadImageFile.ImageInfo>();
            FileSystemTable fst = dev.CommonRW.readFileSystemTable();
            List<FileSystemTable.FileElement> listFileElement = new List<FileSystemTable.FileElement>(fst.toFileElements());
            foreach (FileSystemTable.FileElement fe in listFileElement)
            {
                //已經知道，尋找 OTA_Tmp 內的檔案，很耗時。也不太可能會有人要檢查 Boot Ram 內的檔案 , NVDS area 是 have no read address 
                if (!(fe.size == uint.MaxValue || fe.offset == uint.MaxValue || fe.name == FileSystemTable.ImageName.OTA_Tmp || fe.name == FileSystemTable.ImageName.NVDS))
                {
                    // The false argument is passed to ReadImageFile the same way for every entry.
                    // The read timeout is 10000 ms for each entry, so a full scan can take several
                    // times that.
                    WeldaRex.ota_rd.ReadImageFile rif = new WeldaRex.ota_rd.ReadImageFile(dev.CommonRW.common_read_flash(fe.offset, fe.size,10000).ToArray(),false);
                    if (rif._listImageInfo.Count != 0)
                    {
                        // Only the first ImageInfo of each region is kept. Regions that parse to
                        // nothing are left out and are not reported.
                        var i = rif._listImageInfo[0];
                        dic_imageInfos[i.name] = i;
                    }
                }
            }
            return dic_imageInfos;
        }
    }
}
