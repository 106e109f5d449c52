using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.hid;
using WeldaRex.enum_struct;
using System.Threading;
using static WeldaRex.ota_rd.ReadImageFile;
using System.IO;

namespace WeldaRex
{
    public partial class DeviceObj : enum_struct.ICommonRW
    {
        public string readImageVersion(byte[] sign)
        {
            // A null or empty sign returns "" without contacting the device.
            if (sign == null || sign.Length == 0)
            {
                return "";
            }
            else
            {
                ResReadInfo resReadInfo = send_OTA_CMD_GET_IMAGE_VERSION(OPCODE.Image_version, sign);
                if (resReadInfo.IS_OK)
                {
                    StringBuilder sb = new StringBuilder();
                    // Every byte from index 13 onward is printed in decimal and joined with dots.
                    // For example, bytes 1, 2, 3 give "1.2.3".
                    for (int i = 13; i < resReadInfo.result.Length; i++)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(".");
                        }
                        sb.Append(resReadInfo.result[i]);
                    }
                    return sb.ToString();
                }
                else
                {
                    _log.log("rbParser.getBufCount()=" + rbParser.getBufCount().ToString());
                    throw new Exception("No response (read_image_version_fail)");
                }
            }
        }

        public fs_code_image_header_t readImageCodeHeader(FileSystemTable fst, FileSystemTable.FileElement fd)
        {
            // Only the first 48 bytes are read, which is enough for one header.
            byte[] buf = readFlash(fd.offset, 48).ToArray();
            var reader = new BinaryReader(new MemoryStream(buf));

            fs_code_image_header_t signHeader1 = enum_struct.fs_code_image_header_t.read(reader, true);
            if (fd.name == FileSystemTable.ImageName.MCU_CODE)
            {
                // For MCU_CODE, the header that is returned sits after the first one: at the table
                // offset plus the first header's _size, _image_offset and _image_length. Only the
                // first header is used for other images.
                uint total_header_size = signHeader1._size + signHeader1._image_offset + signHeader1._image_length;
                uint new_addr = fst.MCU_CODE.offset + total_header_size;

                var buf2 = readFlash(new_addr, 48).ToArray();
                var reader2 = new BinaryReader(new MemoryStream(buf2));

                var signHeader1_tmp = signHeader1;


                var signHeader1b = enum_struct.fs_code_image_header_t.read(reader2, true);

                _log.log("fs_code_image_header_t=" + signHeader1_tmp);
                _log.log("fs_code_image_header_t=" + signHeader1b);
                return signHeader1b;
            }

            _log.log("fs_code_image_header_t=" + signHeader1);
            return signHeader1;
        }

        public List<byte> readFlash(uint addr, uint len, int timeout = 10000)
        {

            bool isSendOK = send_OTA_CMD_STORAGE_READ(addr, len);
            if (!isSendOK)
            {
                throw new Exception("OTA_CMD_STORAGE_READ fail");
            }

            List<byte> buf = new List<byte>();

            DateTime start_time = DateTime.Now;

            DateTime dt_log = DateTime.Now;
            IsAbortReadFlash = false;

            // HAS_LOG_MORE_FRAME keeps the running flag off. The finally block clears the flag on
            // every exit.
            _isMoreFrameRunning = true;
            if (HAS_LOG_MORE_FRAME)
            {
                _isMoreFrameRunning = false;
            }
            try
            {
                int EmptyCount = 0;
                while (true)
                {
                    byte[] readbuf = send_OTA_CMD_MORE_FRAME();

                    buf.AddRange(readbuf);

                    // The loop ends as soon as at least len bytes have arrived. Frames are
                    // appended whole, so the returned list can be longer than len.
                    if (buf.Count >= len)
                    {
                        break;
                    }

                    TimeSpan span = DateTime.Now.Subtract(start_time);
                    if (span.TotalMilliseconds > timeout)
                    {
                        throw new Exception("read flash timeout");
                    }


                    if (OnReadWriteFlashLength != null)
                    {
                        var time = DateTime.Now.Subtract(dt_log);
                        if (time.TotalSeconds > 1)
                        {
                            OnReadWriteFlashLength(buf.Count);
                            dt_log = DateTime.Now;
                        }
                    }
                    if (IsAbortReadFlash)
                    {
                        throw new Exception("User Abort");
                    }
                    // Three empty frames in a row abort the read, and any non-empty frame resets
                    // the count. The timeout and user-abort checks run before this check, so they
                    // still apply while frames are empty.
                    if (readbuf.Length == 0)
                    {
                        EmptyCount++;
                        if (EmptyCount < 3)
                        {
                            continue;
                        }
                        else
                        {
                            throw new Exception("read data length not enough, 0x" + buf.Count.ToString("X") + "< 0x" + len.ToString("X"));
                        }
                    }
                    else
                    {
                        EmptyCount = 0;
                    }
                }
            }
            finally
            {
                _isMoreFrameRunning = false;
            }

            return buf;
        }

        public void writeFlashOTA2(List<ImageInfo> list)
        {
            writeFlashOTA2(list, false);
        }
        public void writeFlashOTA2(List<ImageInfo> list, bool is_update_diff)
        {
            Dictionary<FileSystemTable.ImageName, List<byte>> listFile = new Dictionary<FileSystemTable.ImageName, List<byte>>();

            foreach (var imageinfo in list)
            {
                // Each image's data is copied into a new list, so changes made during the write
                // don't reach ImageInfo.data.
                List<byte> l = new List<byte>();
                l.AddRange(imageinfo.data);
                listFile[imageinfo.name] = l;
            }

            writeFlashOTA2(listFile, null, is_update_diff: is_update_diff);
        }

        /// <summary>
        /// DFU mode is switched only for HID connections, and only for vendor type 0 and RenteRa.
        /// Errors are logged and not rethrown, so a failure here never stops the update. afterOTA
        /// follows the same rules.
        /// </summary>
        public void beforeOTA()
        {
            try
            {
                if (_bleMode == BLEMode.HID && _hid != null)
                {
                    if (_hid.getVendorType() == 0)
                    {
                        _hid.cynovik_DFU_mode(true);
                    }
                    else if (_hid.getVendorType() == HID.VendorType.RenteRa)
                    {
                        _hid.TELNELIX_SetDFUmode(true);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }
        }

        public void afterOTA()
        {
            try
            {
                if (_bleMode == BLEMode.HID && _hid != null)
                {
                    if (_hid.getVendorType() == 0)
                    {
                        _hid.cynovik_DFU_mode(false);
                    }
                    else if (_hid.getVendorType() == HID.VendorType.RenteRa)
                    {
                        _hid.TELNELIX_SetDFUmode(false);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }
        }

        public void writeFlashOTA2(Dictionary<FileSystemTable.ImageName, List<byte>> dicUpdatingImages, Dictionary<FileSystemTable.ImageName, string> dicWriteStatus = null, bool isRetry = false, bool isAutoReplaceMP = true, bool is_update_diff = false)
        {
            // The progress counters and the cache are reset at the start of every multi-image
            // write.
            _loadedCount = 0;
            _loadMoreCount = 0;
            CacheData.Clear();

            bool need_update_FileSystemTable = false;

            FileSystemTable fst = null;

            // With a dock connection, the file table is never read. fst stays null, so the table
            // checks, the MP merge, the size checks and the up-to-date skipping are all bypassed.
            if (_hid == null || !_hid._is_logi_dock)
            {
                fst = send_OTA_CMD_GET_FILESYSTEM_TABLE();
                if (fst == null)
                {
                    throw new Exception("no response");
                }
            }

            if (fst != null && dicUpdatingImages.ContainsKey(FileSystemTable.ImageName.Customer0))
            {
                _log.log("process_C0");
                List<byte> data = dicUpdatingImages[FileSystemTable.ImageName.Customer0];
                // A true result means the device table has no room for Customer0, and the whole
                // write is abandoned before any flash is touched.
                bool need_to_change = checkUpdateC0FileElement(fst, data.Count);
                if (need_to_change)
                {
                    need_update_FileSystemTable = true;
                    throw new Exception("FileSystemTable.FileElement not found : " + FileSystemTable.ImageName.Customer0.ToString());
                }
            }

            if (fst != null)
            {
                var dicNameElement2 = fst.toNameElement();
                foreach (KeyValuePair<FileSystemTable.ImageName, List<byte>> kvp in dicUpdatingImages)
                {
                    if (dicNameElement2.ContainsKey(kvp.Key))
                    {
                        FileSystemTable.FileElement fe = dicNameElement2[kvp.Key];
                        // Any image that is to be written but whose table entry is unallocated
                        // aborts the call. This happens before the MP merge and before any flash
                        // write.
                        if (fe.offset == UInt32.MaxValue || fe.size == UInt32.MaxValue)
                        {
                            if (fe.name == FileSystemTable.ImageName.DHA_CODE)
                            {
                                _log.log("need_update_DHA_file_system_table");
                                fst.DHA_CODE.offset = 0x6C000;
                                fst.DHA_CODE.size = 0x10000;
                                need_update_FileSystemTable = true;
                            }
                            throw new Exception("FileSystemTable.FileElement not found : " + fe.name.ToString());
                        }
                    }
                }
            }

            List<byte> listMP_Data_New = null;
            if (fst != null && dicUpdatingImages.ContainsKey(FileSystemTable.ImageName.MP_DATA))
            {

                if (isAutoReplaceMP)
                {
                    _log.log("replase_MP_DATA");
                    try
                    {
                        // The existing MP_DATA contents are read from the device (20000 bytes) and
                        // merged with the new image, so that the device's calibration data is
                        // kept. If the read or the merge fails, the new image is written as it is.
                        var buf_read = readFlash(fst.MP_DATA, 20000);
                        var buf_write = dicUpdatingImages[FileSystemTable.ImageName.MP_DATA];

                        listMP_Data_New = MP_Struct.replaseMP_Data(buf_read.ToArray(), buf_write.ToArray()).toImageData();

                        _log.log("MP_DATA1_DUT_len=" + buf_read.Count);
                        _log.log("MP_DATA2_NEW_len=" + buf_write.Count);
                        _log.log("MP__replaced_len=" + listMP_Data_New.Count);

                        _log.log("MP_DATA1_DUT=" + BitConverter.ToString(buf_read.ToArray()));
                        _log.log("MP_DATA2_NEW=" + BitConverter.ToString(buf_write.ToArray()));
                        _log.log("MP__replaced=" + BitConverter.ToString(listMP_Data_New.ToArray()));
                    }
                    catch (Exception ex)
                    {
                        _log.writeError(ex);
                        listMP_Data_New = dicUpdatingImages[FileSystemTable.ImageName.MP_DATA];
                    }
                }
                else
                {
                    listMP_Data_New = dicUpdatingImages[FileSystemTable.ImageName.MP_DATA];
                }
            }

            if (need_update_FileSystemTable && fst != null)
            {
                _log.log("updateFileSystemTable");
                var l = new List<byte>();
                l.AddRange(fst.toBinary());
                updateFileSystemTable(l);
            }




            List<FileSystemTable.ImageName> keyList = getImageOrder(dicUpdatingImages);

            // All images are size-checked against their table allocations before the first one is
            // written. An oversized image therefore fails before anything on the device changes.
            if (fst != null)
            {
                foreach (FileSystemTable.ImageName name in keyList)
                {
                    var buffUpdateing = dicUpdatingImages[name];

                    FileSystemTable.FileElement fe = fst.getFileElement(name);
                    if (fe == null)
                    {
                        throw new Exception("DUT have no this element : " + name.ToString());
                    }

                    if (buffUpdateing.Count > fe.size)
                    {
                        throw new Exception("Image [" + fe.name.ToString() + "] size exceed FileSystemTable allocated");
                    }
                }
            }

            // Every image starts as "not_update_yet". If one fails, the images after it keep that
            // status, because the exception stops the loop.
            if (dicWriteStatus != null)
            {
                foreach (FileSystemTable.ImageName name in keyList)
                {
                    dicWriteStatus[name] = "not_update_yet";
                }
            }


            foreach (FileSystemTable.ImageName name in keyList)
            {
                var buffUpdateing = dicUpdatingImages[name];

                try
                {
                    if (name == FileSystemTable.ImageName.MP_DATA)
                    {
                        if (listMP_Data_New == null)
                        {
                            throw new Exception("MP_DATA_replaced not_found");
                        }
                        buffUpdateing = listMP_Data_New;
                    }
                    _log.log("[writeFlashOTA2]" + name.ToString() + "=" + buffUpdateing.Count);

                    // Skipping only happens when is_update_diff is set and the device's stored CRC
                    // string matches the one computed from the new data. Without a table, this
                    // check always reports "not current".
                    if (is_update_diff && checkIsUpdateToDate(fst, name, buffUpdateing.ToArray()))
                    {
                        _log.log(name.ToString() + "=update_to_date");
                        if (dicWriteStatus != null)
                        {
                            dicWriteStatus[name] = "update_to_date";
                        }
                    }
                    else
                    {
                        writeFlashOTA2(buffUpdateing, true);


                        if (dicWriteStatus != null)
                        {
                            dicWriteStatus[name] = "update_successfully";
                        }
                    }
                }
                catch (Exception exq)
                {
                    _log.writeError(exq);
                    // With isRetry, each image gets exactly one more full write attempt. A second
                    // failure marks the image "update_fail" and stops the loop.
                    if (isRetry == false)
                    {
                        if (dicWriteStatus != null)
                        {
                            dicWriteStatus[name] = "update_fail";
                        }
                        throw exq;
                    }
                    else
                    {
                        _log.log("retry_writeFlashOTA2");
                        try
                        {
                            writeFlashOTA2(buffUpdateing, true);
                            if (dicWriteStatus != null)
                            {
                                dicWriteStatus[name] = "update_successfully";
                            }
                        }
                        catch (Exception exq2)
                        {
                            if (dicWriteStatus != null)
                            {
                                dicWriteStatus[name] = "update_fail";
                            }
                            throw exq2;
                        }
                    }

                }
                // This counts bytes for skipped images as well as written ones.
                _loadedCount += buffUpdateing.Count;
            }
        }

        private List<FileSystemTable.ImageName> getImageOrder(Dictionary<FileSystemTable.ImageName, List<byte>> dicUpdatingImages)
        {
            List<FileSystemTable.ImageName> l = new List<FileSystemTable.ImageName>();
            l.AddRange(dicUpdatingImages.Keys);

            FileSystemTable.ImageName[] keyOrder1 = {
                                            FileSystemTable.ImageName.CUST_DEFAULT,
                                            FileSystemTable.ImageName.DSP_PARAM,

                                            FileSystemTable.ImageName.MP_DATA,
                                            FileSystemTable.ImageName.AUDIO_DATA,

                            FileSystemTable.ImageName.ANC_Parameter,
                            FileSystemTable.ImageName.HA_Parameter,
                            FileSystemTable.ImageName.AP_Parameter,


                                            FileSystemTable.ImageName.DHA_CODE,
                                            FileSystemTable.ImageName.AP_Code,
                                            FileSystemTable.ImageName.DSP_CODE,

                            FileSystemTable.ImageName.MCU_CODE};

            List<FileSystemTable.ImageName> listNeedOrder = new List<FileSystemTable.ImageName>();
            foreach (FileSystemTable.ImageName name in keyOrder1)
            {
                if (l.Contains(name))
                {
                    listNeedOrder.Add(name);
                    l.Remove(name);
                }
            }

            // Images missing from keyOrder1 are written first, in dictionary order. The listed
            // ones follow in keyOrder1 order, so MCU_CODE is always the last image written.
            List<FileSystemTable.ImageName> newKeyList = new List<FileSystemTable.ImageName>();
            newKeyList.AddRange(l);
            newKeyList.AddRange(listNeedOrder);
            return newKeyList;
        }

        private bool checkIsUpdateToDate(FileSystemTable fst, FileSystemTable.ImageName name, byte[] buf)
        {
            if (fst == null)
            {
                return false;
            }

            var fe = fst.getFileElement(name);
            if (fe != null)
            {
                try
                {
                    // The CRC string is taken from the first image parsed out of buf. Any
                    // exception here is logged and treated as "not current", so the image is
                    // rewritten.
                    string md5 = new ota_rd.ReadImageFile(buf, true)._listImageInfo[0].crc_str;

                    var tsirih = new ReadImageHeader(this);
                    var info = tsirih.common_read_image_header(fe, 20000);
                    if (info == null)
                    {
                        return false;
                    }

                    return info.crc_str.Equals(md5);

                }
                catch (Exception ex)
                {
                    _log.writeError(ex);
                }
            }
            return false;
        }

        public bool checkUpdateC0FileElement(FileSystemTable fst, int cp_data_len)
        {
            _log.log("checkUpdateC0FileElement=" + cp_data_len);
            _log.log("fst=" + fst);
            _log.log("fst.Customer0=" + fst.Customer0);


            // UInt32.MaxValue in offset or size marks a table entry that has not been allocated.
            bool isC0_exist = (fst.Customer0.offset != UInt32.MaxValue) && (fst.Customer0.size != UInt32.MaxValue);

            _log.log("isC0_exist=" + isC0_exist);
            // If Customer0 already exists and is large enough, the table is left unchanged and
            // false is returned.
            if (isC0_exist && fst.Customer0.size >= cp_data_len)
            {
                _log.log("no_need_update_fst");
                return false;
            }

            img_header_data_t info_Audio_Data = readImageDataHeader(fst.AUDIO_DATA, 10000);

            // The Customer0 layout is computed from the requested length and the AUDIO_DATA image
            // length plus 16. The result here is only logged and is not written to the device.
            new C0_extension(fst, cp_data_len, (int)info_Audio_Data.image_length + 16);


            var l = new List<byte>();
            l.AddRange(fst.toBinary());
            _log.log("write_FST=" + BitConverter.ToString(l.ToArray()));

            return true;
        }

        public void updateFileSystemTable(byte[] buf)
        {
            List<byte> l = new List<byte>();
            l.AddRange(buf);
            updateFileSystemTable(l);
        }
        public void updateFileSystemTable(List<byte> listBuf)
        {
            log("updateFileSystemTable");

            bool ret;

            bool b;

            ret = send_OTA_MODE(true);

            bool isPassed = false;

            isPassed = send_OTA_CMD_ERASE_LOAD_REGION(3000);
            if (!isPassed)
            {
                throw new Exception("Erase load region fail");
            }


            // Load type 1 loads a file system table. Image writes use type 0.
            byte LoadInfoType = (byte)1;


            uint LoadInfoLength = (uint)listBuf.Count;



            isPassed = send_OTA_CMD_SET_LOAD_INFO(LoadInfoType, LoadInfoLength);
            if (!isPassed)
            {
                throw new Exception("CMD_SET_LOAD_INFO_FST fail");
            }

            loadMore(listBuf);


            uint chipID = getChipID();

            // Chip families 279, 281 and 327 verify with CRC-32 (MPEG-2, initial value
            // uint.MaxValue). All other chips use CRC16. The same split is used by every upload in
            // this class.
            if (VersionCheckUtil.is279(chipID) || VersionCheckUtil.is281(chipID) || VersionCheckUtil.is327(chipID))
            {
                uint cksm_crc32 = WeldaRex.Crc32.crc32_mpeg2(listBuf.ToArray(), uint.MaxValue);

                var resp_crc32 = send_OTA_CMD_CALC_LOAD_REGION_CRC32(LoadInfoLength);

                log("crc32_send=0x" + cksm_crc32.ToString("X"));
                log("crc32_resp=0x" + resp_crc32.ToString("X"));

                if (resp_crc32 != cksm_crc32)
                {
                    throw new Exception("CRC Error");
                }
            }
            else
            {
                ushort cksm_crc16 = Crc16.ComputeCRC16(listBuf.ToArray());

                var resp_crc16 = send_OTA_CMD_CALC_LOAD_REGION_CRC(LoadInfoLength);

                log("crc16_send=" + BitConverter.ToString(BitConverter.GetBytes(cksm_crc16)));
                log("crc16_resp=" + BitConverter.ToString(BitConverter.GetBytes(resp_crc16)));


                if (resp_crc16 != cksm_crc16)
                {
                    throw new Exception("CRC Error");
                }
            }


            // The table is committed with bank 0 and a 30 s timeout.
            byte bank_no_upd = (byte)0;
            b = send_OTA_CMD_UPDATE(bank_no_upd, 30000);
            if (!b)
            {
                throw new Exception("OTA_CMD_UPDATE_FST fail");
            }
            _log.log("update_FST_OK");
        }
        public void writeFlashOTA2(List<byte> listBuf, bool has_update = true)
        {


            try
            {
                writeFlashOTA2_imp(listBuf, has_update);
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
                if (ex.Message == null)
                {
                    throw ex;
                }
                // The retry policy depends on the error. A missing-ack error retries with
                // pre-sending turned off. A CRC mismatch retries once more as it is. Any other
                // error retries only on an RTK HID connection, after a reconnect. Otherwise the
                // original exception is rethrown. A failed retry throws its own exception.
                if (ex.Message.StartsWith("more_frame_ack_not_enough"))
                {
                    _log.log("retry_pre_sent_count=0");
                    _pre_sent_count = 0;
                    writeFlashOTA2_imp(listBuf, true);
                }
                else if (ex.Message.StartsWith("CRC32 Error") || ex.Message.StartsWith("CRC Error"))
                {
                    _log.log("retry_crc_error");
                    writeFlashOTA2_imp(listBuf, true);

                    _log.log("retry_crc_ok");
                }
                else
                {
                    try
                    {
                        if (_bleMode == BLEMode.HID && _hid != null && _hid.getVendorType() == HID.VendorType.RTK)
                        {
                            _hid.reconnect();
                            writeFlashOTA2_imp(listBuf, true);
                            return;
                        }
                    }
                    catch (Exception ex2)
                    {
                        _log.writeError(ex2);
                    }
                    throw ex;
                }
            }
        }

        private void writeFlashOTA2_imp(List<byte> listBuf, bool has_update = true)
        {
            _loadMoreCount = 0;
            bool ret;


            ret = send_OTA_MODE(true);


            var chipID = getChipID();
            int etimeout = 3000;

            // Chip 281 gets 20 s for the erase, while other chips get 3 s.
            if (VersionCheckUtil.is281(chipID))
            {
                etimeout = 20000;
            }

            DateTime dtErase = DateTime.Now;
            bool isPassed = send_OTA_CMD_ERASE_LOAD_REGION(etimeout);
            if (!isPassed)
            {
                throw new Exception("Erase load region fail");
            }
            log("OTA_CMD_ERASE_LOAD_REGION_time=" + DateTime.Now.Subtract(dtErase).TotalSeconds);

            byte LoadInfoType = (byte)0;


            uint LoadInfoLength = (uint)listBuf.Count;

            isPassed = send_OTA_CMD_SET_LOAD_INFO(LoadInfoType, LoadInfoLength);
            if (!isPassed)
            {
                throw new Exception("CMD_SET_LOAD_INFO fail");
            }

            loadMore(listBuf);

            if (VersionCheckUtil.is279(chipID) || VersionCheckUtil.is281(chipID) || VersionCheckUtil.is327(chipID))
            {
                uint cksm_crc32 = WeldaRex.Crc32.crc32_mpeg2(listBuf.ToArray(), uint.MaxValue);

                var resp_crc32 = send_OTA_CMD_CALC_LOAD_REGION_CRC32(LoadInfoLength);

                log("crc32_send=0x" + cksm_crc32.ToString("X"));
                log("crc32_resp=0x" + resp_crc32.ToString("X"));

                if (resp_crc32 != cksm_crc32)
                {
                    throw new Exception("CRC32 Error");
                }
            }
            else
            {
                ushort cksm_crc16 = Crc16.ComputeCRC16(listBuf.ToArray());

                var resp_crc16 = send_OTA_CMD_CALC_LOAD_REGION_CRC(LoadInfoLength);

                log("crc16_send=" + BitConverter.ToString(BitConverter.GetBytes(cksm_crc16)));
                log("crc16_resp=" + BitConverter.ToString(BitConverter.GetBytes(resp_crc16)));


                if (resp_crc16 != cksm_crc16)
                {
                    throw new Exception("CRC Error");
                }
            }

            // When has_update is false, the data is loaded and CRC-checked, but the update command
            // is not sent.
            if (has_update)
            {
                byte bank_no_upd = (byte)0;
                int timeout = 30000;
                bool bSendUpdate = send_OTA_CMD_UPDATE(bank_no_upd, timeout);
                if (!bSendUpdate)
                {
                    throw new Exception("OTA_CMD_UPDATE fail");
                }
            }
        }


        public void writeFlashOTA2(List<byte> listBufLeft, List<byte> listBufRight)
        {
            _loadMoreCount = 0;

            bool ret;
            bool b;
            GRS_STATUS gRSStatus;
            GRS_STATUS gRSStatus2;

            gRSStatus = send_OTA_CMD_GRS_STATUS(3000);
            log("GRS_STATUS=" + gRSStatus.ToString());

            // The first bud must report left or right. Standalone or unknown stops the update
            // before anything is erased.
            if (gRSStatus != GRS_STATUS.GRS_L && gRSStatus != GRS_STATUS.GRS_R)
            {
                throw new Exception("Device 1 GRS status can not be Standalone");
            }

            List<byte> firstUpdate = null;
            List<byte> secondUpdate = null;

            // The image matching the connected bud's current role is loaded first. The other image
            // is loaded after the handover.
            if (gRSStatus == GRS_STATUS.GRS_L)
            {
                firstUpdate = listBufLeft;
                secondUpdate = listBufRight;
            }
            else
            {
                secondUpdate = listBufLeft;
                firstUpdate = listBufRight;
            }

            ret = send_OTA_MODE(true);
            if (!ret)
            {
                throw new Exception("Enter OTA Mode fail");
            }

            DateTime dtErase = DateTime.Now;
            bool isPassed = send_OTA_CMD_ERASE_LOAD_REGION(3000);
            if (!isPassed)
            {
                throw new Exception("Erase load region fail");
            }
            log("OTA_CMD_ERASE_LOAD_REGION_time1=" + DateTime.Now.Subtract(dtErase).TotalSeconds);

            byte LoadInfoType = (byte)0;


            uint LoadInfoLength = (uint)firstUpdate.Count;


            isPassed = send_OTA_CMD_SET_LOAD_INFO(LoadInfoType, LoadInfoLength);
            if (!isPassed)
            {
                throw new Exception("CMD_SET_LOAD_INFO fail");
            }

            loadMore(firstUpdate);


            uint chipID = getChipID();

            if (VersionCheckUtil.is279(chipID) || VersionCheckUtil.is281(chipID) || VersionCheckUtil.is327(chipID))
            {
                uint cksm_crc32 = WeldaRex.Crc32.crc32_mpeg2(firstUpdate.ToArray(), uint.MaxValue);

                var resp_crc32 = send_OTA_CMD_CALC_LOAD_REGION_CRC32(LoadInfoLength);

                log("crc32_send=0x" + cksm_crc32.ToString("X"));
                log("crc32_resp=0x" + resp_crc32.ToString("X"));

                if (resp_crc32 != cksm_crc32)
                {
                    throw new Exception("CRC Error");
                }
            }
            else
            {
                ushort cksm_crc16 = Crc16.ComputeCRC16(firstUpdate.ToArray());

                var resp_crc16 = send_OTA_CMD_CALC_LOAD_REGION_CRC(LoadInfoLength);

                log("crc16_send=" + BitConverter.ToString(BitConverter.GetBytes(cksm_crc16)));
                log("crc16_resp=" + BitConverter.ToString(BitConverter.GetBytes(resp_crc16)));

                if (resp_crc16 != cksm_crc16)
                {
                    throw new Exception("CRC Error");
                }
            }


            // The handover moves the connection to the other bud. Its role is read again, and it
            // must be a different left or right role, or the second load does not start.
            b = send_OTA_CMD_HANDOVER(5000);
            if (!b)
            {
                throw new Exception("OTA_CMD_HANDOVER fail");
            }


            gRSStatus2 = send_OTA_CMD_GRS_STATUS(3000);
            log("GRS_STATUS2=" + gRSStatus2.ToString());

            if (gRSStatus2 == GRS_STATUS.Unknow)
            {
                throw new Exception("device 2 GRS Status unknow");
            }

            if (gRSStatus2 != GRS_STATUS.GRS_L && gRSStatus2 != GRS_STATUS.GRS_R)
            {
                throw new Exception("Device 2 GRS status can not be Standalone");
            }

            if (gRSStatus == gRSStatus2)
            {
                throw new Exception("HANDOVER fail : GRS_STATUS no change");
            }


            ret = send_OTA_MODE(true);
            if (!ret)
            {
                throw new Exception("Enter OTA Mode fail");
            }

            dtErase = DateTime.Now;
            isPassed = send_OTA_CMD_ERASE_LOAD_REGION(3000);
            if (!isPassed)
            {
                throw new Exception("Erase load region fail");
            }
            log("OTA_CMD_ERASE_LOAD_REGION_time2=" + DateTime.Now.Subtract(dtErase).TotalSeconds);

            LoadInfoLength = (uint)secondUpdate.Count;

            isPassed = send_OTA_CMD_SET_LOAD_INFO(LoadInfoType, LoadInfoLength);
            if (!isPassed)
            {
                throw new Exception("CMD_SET_LOAD_INFO fail");
            }

            loadMore(secondUpdate);


            if (VersionCheckUtil.is279(chipID) || VersionCheckUtil.is281(chipID) || VersionCheckUtil.is327(chipID))
            {
                uint cksm_crc32 = WeldaRex.Crc32.crc32_mpeg2(secondUpdate.ToArray(), uint.MaxValue);

                var resp_crc32 = send_OTA_CMD_CALC_LOAD_REGION_CRC32(LoadInfoLength);

                log("crc32_send=0x" + cksm_crc32.ToString("X"));
                log("crc32_resp=0x" + resp_crc32.ToString("X"));

                if (resp_crc32 != cksm_crc32)
                {
                    throw new Exception("CRC Error");
                }
            }
            else
            {
                ushort cksm_crc16 = Crc16.ComputeCRC16(secondUpdate.ToArray());

                var resp_crc16 = send_OTA_CMD_CALC_LOAD_REGION_CRC(LoadInfoLength);

                log("crc16_send=" + BitConverter.ToString(BitConverter.GetBytes(cksm_crc16)));
                log("crc16_resp=" + BitConverter.ToString(BitConverter.GetBytes(resp_crc16)));

                if (resp_crc16 != cksm_crc16)
                {
                    throw new Exception("CRC Error");
                }
            }


            // The second load is committed with bank 1, and a second handover follows. The first
            // bud's load gets no update command in this method.
            byte bank_no_upd = (byte)1;
            b = send_OTA_CMD_UPDATE(bank_no_upd, 30000);
            if (!b)
            {
                throw new Exception("OTA_CMD_UPDATE fail");
            }


            if (bank_no_upd == (byte)1)
            {
                b = send_OTA_CMD_HANDOVER(5000);
                if (!b)
                {
                    throw new Exception("OTA_CMD_HANDOVER fail");
                }
            }
        }

        private void loadMore2packet(List<byte> listBuffAll, int block_size)
        {
            List<List<byte>> listBuffAll2 = new List<List<byte>>();
            List<byte> l = new List<byte>();

            foreach (byte b in listBuffAll)
            {
                l.Add(b);
                if (l.Count == block_size)
                {
                    listBuffAll2.Add(l);
                    l = new List<byte>();
                }
            }
            // The last block is padded with 0xFF up to the full block size. For example, 500 bytes
            // in 236-byte blocks gives 236 + 236 + 28, and the last block gets 208 bytes of
            // padding.
            if (l.Count > 0)
            {
                if (l.Count < block_size)
                {
                    int a = block_size - l.Count;
                    for (int i = 0; i < a; i++)
                    {
                        l.Add(0xff);
                    }
                }
                listBuffAll2.Add(l);
            }

            foreach (List<byte> l1 in listBuffAll2)
            {
                byte[] headerOTA = { 0x50, 0x41, 0x06, 0, 0x01, 0, 0x37 };

                // The length field is the block length plus one, stored in bytes 4 and 5 in
                // BitConverter byte order, which is low byte first on little-endian hosts.
                byte[] lenb = BitConverter.GetBytes((UInt16)(l1.Count + 1));
                headerOTA[4] = lenb[0];
                headerOTA[5] = lenb[1];

                // The sequence byte wraps within 0..127. It is incremented before use, so the
                // first packet after a value of 127 carries 0.
                _transmission++;
                if (_transmission >= 128)
                {
                    _transmission = 0;
                }
                headerOTA[3] = _transmission;

                // After this loop, each block has its 7-byte header prepended, so every list in
                // listBuffAll2 is block_size + 7 bytes long.
                l1.InsertRange(0, headerOTA);
            }

            try
            {

                rbParser.IsCountResponseOTA = true;
                if (ble267.BLE267Obj.IsLongPacket)
                {
                    // The first two packets go out without waiting. From the third packet on, an
                    // acknowledgement slot is registered before each write and waited on for up to
                    // 3 s, which keeps two packets in flight.
                    _ble267.write_attr_cmd_no_wait(_ble267connection, listBuffAll2[0].ToArray(), null);
                    if (listBuffAll2.Count > 1)
                    {
                        _ble267.write_attr_cmd_no_wait(_ble267connection, listBuffAll2[1].ToArray(), null);
                    }

                    for (int i = 2; i < listBuffAll2.Count; i++)
                    {
                        ResReadInfo rri3 = rbParser.addRRI_OTA();


                        _ble267.write_attr_cmd_no_wait(_ble267connection, listBuffAll2[i].ToArray(), null);
                        bool isCmdOk = rri3.isOTACmdOK(3000, false);
                        if (!isCmdOk)
                        {
                            throw new Exception("OTA_CMD_LOAD_MORE fail");
                        }
                        _loadMoreCount += listBuffAll2[i].Count;
                    }


                    // This waits up to 20 × 20 ms, about 400 ms, for the response counter to reach
                    // the packet count. If the count is not reached, the loop ends without raising
                    // an error.
                    for (int i = 0; i < 20; i++)
                    {
                        _log.log(i + "rbParser.CountResponesOTA=" + rbParser.CountResponesOTA.ToString() + "," + listBuffAll2.Count.ToString());
                        if (rbParser.CountResponesOTA >= listBuffAll2.Count)
                        {
                            return;
                        }
                        Thread.Sleep(20);

                    }
                }
                else
                {
                    _ble267.write_attr_cmd_20(_ble267connection, listBuffAll2[0].ToArray());

                    // On this path the first packet is sent without waiting. Every later packet
                    // waits for its acknowledgement before the next one is sent.
                    for (int i = 1; i < listBuffAll2.Count; i++)
                    {
                        ResReadInfo rri3 = rbParser.addRRI_OTA();

                        _ble267.write_attr_cmd_20(_ble267connection, listBuffAll2[i].ToArray());
                        bool isCmdOk = rri3.isOTACmdOK(3000, false);
                        if (!isCmdOk)
                        {
                            throw new Exception("OTA_CMD_LOAD_MORE fail");
                        }
                    }


                    for (int i = 0; i < 20; i++)
                    {
                        _log.log(i + "rbParser.CountResponesOTA=" + rbParser.CountResponesOTA.ToString() + "," + listBuffAll2.Count.ToString());
                        if (rbParser.CountResponesOTA >= listBuffAll2.Count)
                        {
                            return;
                        }
                        Thread.Sleep(20);

                    }
                }

            }
            finally
            {
                // The response counting switched on above is switched off again on every exit
                // path, including exceptions.
                rbParser.IsCountResponseOTA = false;
            }
        }
        private void loadMore(List<byte> listBuffAll)
        {
            _loadMoreCount = 0;
            // Frame records left over from an earlier upload are cleared so they don't count
            // toward this one.
            rbParser._listFrameTrx.Clear();



            int BLE112MaxValue = 240;

            int block_size = 256;
            if (_bleMode == BLEMode.BLE112)
            {
                block_size = BLE112MaxValue;
            }
            else if (_bleMode == BLEMode.BLE267)
            {
                if (ble267.BLE267Obj.IsLongPacket)
                {
                    block_size = 237;
                    // 237 is rounded down to a multiple of 4, so long packets carry 236 bytes of
                    // image data each.
                    block_size = block_size - (block_size % 4);
                    loadMore2packet(listBuffAll, block_size);
                    return;
                }
            }
            else if (_bleMode == BLEMode.HID)
            {
                block_size = 240;
                if (_TxMaxLength > 0)
                {
                    // The HID block size is the report length minus 3 and minus the 7-byte OTA
                    // header, rounded down to a multiple of 4. For example, a _TxMaxLength of 64
                    // gives 64 - 10 = 54, which rounds down to 52.
                    block_size = _TxMaxLength - 3 - 7;
                    block_size = block_size - (block_size % 4);
                }
                if (_hid._is_logi_dock)
                {
                    // The dock path always uses 48-byte blocks, whatever _TxMaxLength says.
                    block_size = 48;
                }
            }



            _log.log("block_size=" + block_size.ToString());

            if (_bleMode == BLEMode.BLE112)
            {
                loadMore_imp_old(listBuffAll, block_size);
            }
            else if (_bleMode == BLEMode.HID)
            {
                // On HID, the pre-sent path is used only with the FT260 vendor type and a positive
                // _pre_sent_count. The retry in writeFlashOTA2(List<byte>) sets _pre_sent_count to
                // 0 so that the retry runs on the older path.
                if (_hid.getVendorType() == HID.VendorType.FT260 && _pre_sent_count > 0)
                {
                    loadMore_imp(listBuffAll, block_size);
                }
                else
                {
                    loadMore_imp_old(listBuffAll, block_size);
                }
            }
            else
            {
                if (_pre_sent_count > 0)
                {
                    loadMore_imp(listBuffAll, block_size);
                }
                else
                {
                    loadMore_imp_old(listBuffAll, block_size);
                }


            }


        }
    }
}
