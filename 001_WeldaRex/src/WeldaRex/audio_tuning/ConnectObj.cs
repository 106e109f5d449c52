/*
 * Holds one shared connection state for audio tuning and runs the device operations for it. A
 * UART, SPP, BLE or HID link is opened into one or two DeviceObj instances, after which readFlash
 * pulls the DSP_PARAM and CUST_DEFAULT images into buffers and hands them to the shared
 * AudioParams, and writeFlash pushes the edited image back after version and size checks. Live
 * tuning queues parameter commands, EQ tables and DRC tables from UI controls, then sends them
 * through executeDspCommand, updateEqTable, updateTable or trialRunAll. On SPP links a send is
 * repeated after an OTA handover when the first device reports GRS_L or GRS_R, and on two-port
 * links it is repeated on the second device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using WeldaRex.ota_rd;
using WeldaRex.ble112;
using WeldaRex.ble267;
using WeldaRex.hid;
using WeldaRex.enum_struct;


namespace WeldaRex.audio_tuning
{
    /// <summary>
    /// Singleton: the only instance is created by the static field below and reached through
    /// getConnectObj, so every caller shares the same devices, buffers and command queues.
    /// </summary>
    public class ConnectObj
    {
        /// <summary>
        /// Last file system table fetched by readFlash, writeCustData or getCustData; writeFlash
        /// reads its own fresh copy instead of relying on this one.
        /// </summary>
        FileSystemTable _fst = null;

        /// <summary>
        /// Primary device; every operation targets it first, and setConnection can replace it with
        /// another instance.
        /// </summary>
        DeviceObj _dev1 = new DeviceObj();
        /// <summary>
        /// Second device, used only when _isTwoPort is true (two serial ports, or a second BLE
        /// connection).
        /// </summary>
        DeviceObj _dev2 = new DeviceObj();

        BLE112DevObj _ble112dev = new BLE112DevObj();
        /// <summary>
        /// Constructed with 921600; the same object serves both BLE267 device slots through their
        /// own connection handles.
        /// </summary>
        BLE267Obj _ble267dev = new BLE267Obj(921600);
        HID _hid = new HID();
        /// <summary>
        /// Public field and the IsTwoPort property expose the same flag; it is set by openTwoPort
        /// and by connectBLE for the second device, and cleared by the one-port, HID and
        /// setConnection paths.
        /// </summary>
        public bool _isTwoPort = false;
        /// <summary>
        /// Selects which transport the open, connect, disconnect and close methods act on, and
        /// whether the SPP handover repeat runs; it starts as UART.
        /// </summary>
        ConnectionType _ct = ConnectionType.UART;
        /// <summary>
        /// True while a link is considered live; the Is2xx checks only consult the device chip ID
        /// when it is set, and queueEqTable, updateTable and updateEqTable refuse to run without
        /// it.
        /// </summary>
        bool _isConnecting = false;
        /// <summary>
        /// DSP_PARAM image as last read, loaded or written; null means nothing is loaded, which
        /// makes hasModified report true and the write methods throw.
        /// </summary>
        internal List<byte> _listBuf_DSP1;
        /// <summary>
        /// Cached CUST_DEFAULT image; getCustData fills it on demand, and it is reset to null
        /// whenever a fresh read should be forced.
        /// </summary>
        internal List<byte> _listBuf_CUST1;
        public bool IS_TURN_TEST_MODE = false;

        /// <summary>
        /// Stored only through the ChipID property; the Is2xx checks and the writeFlash version
        /// checks read the chip ID from Device1 instead.
        /// </summary>
        uint _chip_id = 0;
        /// <summary>
        /// Values compared with AudioParams.ic_sereis_index, which decides the chip family whenever
        /// no live device answers the question.
        /// </summary>
        public const int IC_SERIES_267 = 0;
        public const int IC_SERIES_279 = 1;
        public const int IC_SERIES_281 = 2;
        public const int IC_SERIES_327 = 3;

        public byte VOL_IDX_A2DP = 7;
        public byte VOL_IDX_SCO = 7;

        /// <summary>
        /// Customer image passed in by loadImage; its values are copied into AudioParams through
        /// loadCustData.
        /// </summary>
        WeldaRex.enum_struct.Cust_Image _ci_mmi;
        /// <summary>
        /// When true, a local DSP image is expected to survive reconnection: clearData keeps it,
        /// readFlash merges it with the device image, writeFlash checks it against the chip first,
        /// and closeTwoPort keeps the EQ.
        /// </summary>
        public bool _is_from_mmi_v2 = false;
        private static ConnectObj _connectObj = new ConnectObj();
        public static ConnectObj getConnectObj()
        {
            return _connectObj;
        }
        /// <summary>
        /// Private so that no second instance can exist next to the static one.
        /// </summary>
        private ConnectObj()
        {
        }

        /// <summary>
        /// With a live link a 267 or 267g chip on Device1 answers true at once; otherwise,
        /// including a live link to another chip, the answer falls back to the configured IC series
        /// index.
        /// </summary>
        public bool Is267
        {
            get
            {
                if (IsConnecting)
                {
                    if ((VersionCheckUtil.is267(Device1.getChipID()) || VersionCheckUtil.is267g(Device1.getChipID())))
                    {
                        return true;
                    }
                }
                return AudioParams.getAudioParams().ic_sereis_index == IC_SERIES_267;
            }
        }

        /// <summary>
        /// True if the connected chip is a 279 or the configured series is 279, so the configured
        /// index can make it true even while connected to another chip.
        /// </summary>
        public bool Is279
        {
            get
            {
                return (IsConnecting && VersionCheckUtil.is279(Device1.getChipID())) || AudioParams.getAudioParams().ic_sereis_index == IC_SERIES_279;
            }
        }

        public bool Is281
        {
            get
            {
                return (IsConnecting && VersionCheckUtil.is281(Device1.getChipID())) || AudioParams.getAudioParams().ic_sereis_index == IC_SERIES_281;
            }
        }
        public bool Is327
        {
            get
            {
                return (IsConnecting && VersionCheckUtil.is327(Device1.getChipID())) || AudioParams.getAudioParams().ic_sereis_index == IC_SERIES_327;
            }
        }

        public uint ChipID
        {
            get { return _chip_id; }
            set { _chip_id = value; }
        }

        string _mcu_version = "";
        public string MCU_version
        {
            get { return _mcu_version; }
            set { _mcu_version = value; }
        }
        /// <summary>
        /// Both properties delegate to isVersionGreaterEqual, which only inspects the fifth field
        /// of the DSP version string.
        /// </summary>
        public bool IsVersionGreaterEqual_9
        {
            get
            {
                return isVersionGreaterEqual(9);
            }
        }
        public bool IsVersionGreaterEqual_8
        {
            get
            {
                return isVersionGreaterEqual(8);
            }
        }
        /// <summary>
        /// Requires a six-field dotted DSP version. Without a live link, and on 279, 281 or 327
        /// chips, any six-field version counts as new enough; otherwise the fifth field is parsed,
        /// so "1.2.3.4.9.0" gives 9, which passes for both 8 and 9, while a non-numeric fifth field
        /// gives false.
        /// </summary>
        private bool isVersionGreaterEqual(int v)
        {
            if (_dsp1_version.Length == 0)
            {
                return false;
            }
            string[] sar = _dsp1_version.Split('.');
            if (sar.Length != 6)
            {
                return false;
            }
            // This check comes after the format check, so an empty or malformed version still
            // answers false when offline.
            if(!IsConnecting)
            {
                return true;
            }
            uint chip_id = _dev1.getChipID();
            if (VersionCheckUtil.is279(chip_id) || VersionCheckUtil.is281(chip_id)|| VersionCheckUtil.is327(chip_id))
            {
                return true;
            }
            int val = 0;
            if (int.TryParse(sar[4], out val))
            {
                return val >= v;
            }
            return false;
        }

        string _dsp1_version = "";
        public string DSP_version
        {
            get { return _dsp1_version; }
            set { _dsp1_version = value; }
        }

        string _dsp2_version = "";
        public string DHA_version
        {
            get { return _dsp2_version; }
            set { _dsp2_version = value; }
        }
        public bool IsTwoPort
        {
            get { return _isTwoPort; }
        }

        public DeviceObj Device1
        {
            get { return _dev1; }
        }

        public DeviceObj Device2
        {
            get { return _dev2; }
        }
        public bool IsConnecting
        {
            get { return _isConnecting; }
        }
        /// <summary>
        /// Changes only the flag; no port is opened or closed.
        /// </summary>
        public void setConnecting(bool b)
        {
            _isConnecting = b;
        }
        public ConnectionType ConnectionType
        {
            get { return _ct; }
        }
        /// <summary>
        /// Adopts an already opened device as the single primary device, discarding the previous
        /// _dev1 reference, and marks the link live and one-port.
        /// </summary>
        public void setConnection(ConnectionType ct, DeviceObj dev)
        {
            _ct = ct;
            _dev1 = dev;
            _isConnecting = true;
            _isTwoPort = false;
        }

        /// <summary>
        /// Runs the current buffer through AudioParams.replaceFlashData and compares the result
        /// with the buffer; any difference means the tuned values differ from what was loaded. With
        /// no buffer at all it reports true.
        /// </summary>
        public bool hasModified()
        {
            if (_listBuf_DSP1 == null)
                return true;

            List<byte> origin = AudioParams.getAudioParams().replaceFlashData(_listBuf_DSP1);

            return !Utils.isSame(_listBuf_DSP1, origin);
        }

        /// <summary>
        /// Returns the image with the current tuned values applied, without storing it back into
        /// _listBuf_DSP1 the way the write methods do.
        /// </summary>
        public byte[] getImageData()
        {
            if (_listBuf_DSP1 == null)
            {
                throw new Exception("no_data");
            }
            List<byte> origin = AudioParams.getAudioParams().replaceFlashData(_listBuf_DSP1);            
            return origin.ToArray();
        }

        /// <summary>
        /// Builds the tuned image, pads it with 0xff through Utils.fourBytesAlignment before
        /// writing, and keeps the padded image as the new buffer so a later hasModified compares
        /// against what was saved.
        /// </summary>
        public void writeFlash_to_file(string filename)
        {
            if (_listBuf_DSP1 == null)
            {
                throw new Exception("no data to write");
            }

            List<byte> origin = AudioParams.getAudioParams().replaceFlashData(_listBuf_DSP1);
            
            Utils.fourBytesAlignment(origin, 4, 0xff);
                        
            File.WriteAllBytes(filename, origin.ToArray());
            _listBuf_DSP1 = origin;
        }

        /// <summary>
        /// Writes the tuned DSP_PARAM image to the device. The order matters: compatibility checks
        /// for MMI v2 images, then a no-change check, then a size check against the device's
        /// partition, and only then the transfer, so a failing check never starts a partial write.
        /// </summary>
        public void writeFlash()
        {
            if (_listBuf_DSP1 == null)
            {
                throw new Exception("no data to write");
            }
            if (_is_from_mmi_v2)
            {
                DSP_Param_Image img = new DSP_Param_Image(_listBuf_DSP1.ToArray());                
                uint chip_id = _dev1.getChipID();
                VersionCheckUtil.checkImageData(img._img_header, chip_id);

                // For chip versions C and G the table version inside the image must equal byte 4
                // of the device's DSP code version, and a mismatch aborts before anything is sent.
                if(chip_id == VersionCheckUtil.CHIP_ID_VERSION_C || chip_id == VersionCheckUtil.CHIP_ID_VERSION_G)
                {
                    byte dsp_ver_dut = VersionCheckUtil.toCodeVersion(_dsp1_version)[4];
                    byte dsp_ver_img = img.TblVer;
                    Console.WriteLine("dsp_ver_dut=" + dsp_ver_dut.ToString());
                    Console.WriteLine("dsp_ver_img=" + dsp_ver_img.ToString());
                    if(dsp_ver_dut != dsp_ver_img)
                    {
                        throw new Exception("DSP version not match\r\n DSP Version DUT=" + dsp_ver_dut.ToString()
                            + "\r\n DSP Version Image=" + dsp_ver_img.ToString());
                    }
                }

                VersionCheckUtil.checkChipImageVersion(chip_id, img.toVersionText());
            }

            // An unchanged image is refused, except during stress tests, where the same image is
            // written repeatedly on purpose.
            List<byte> origin = AudioParams.getAudioParams().replaceFlashData(_listBuf_DSP1);
            bool isSame = Utils.isSame(_listBuf_DSP1, origin);
            Console.WriteLine("same=" + isSame.ToString());
            if (isSame && !AudioParams.IS_STRESS_TEST)
            {
                throw new Exception("No any modification");
            }

            // A fresh table is read here because the partition size decides whether the image
            // fits.
            FileSystemTable fst = _dev1.readFileSystemTable();
            if (fst == null)
            {
                throw new Exception("no_response");
            }

            if(fst.DSP_PARAM.isValid() == false)
            {
                throw new Exception("no_DSP_PARAM_partition");
            }

            // The size is compared in bytes; the message uses integer KB for the partition and two
            // decimals for the image, so a 65536-byte partition and a 70000-byte image read "64
            // KB" and "68.36 KB".
            if (origin.Count > fst.DSP_PARAM.size)
            {
                string msg = "Image [" + FileSystemTable.ImageName.DSP_PARAM.ToString() + "] size exceed FileSystemTable";
                msg += Environment.NewLine + " DUT allocated size=" + (fst.DSP_PARAM.size / 1024).ToString() + " KB";
                msg += Environment.NewLine + " Image size=" + Math.Round( origin.Count / (double)1024, 2).ToString() + " KB";
                throw new Exception(msg);
            }
           
            // The GRS status decides the SPP path: GRS_L or GRS_R uses the overload given the
            // image twice, any other status a single-device write with true.
            GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
            Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
            DateTime dt = DateTime.Now;

            if (_ct == ConnectionType.SPP)
            {                
                if (gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
                {
                    _dev1.writeFlashOTA2(origin, origin);
                    _dev1.log("write_2_dev_DSP_PARAM_handover_time_spent=" + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
                }
                else
                {
                    _dev1.writeFlashOTA2(origin, true);                    
                    _dev1.log("write_1_dev_DSP_PARAM1_time_spent=" + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
                }
            }
            else if(_isTwoPort)
            {
                // On two ports both devices receive the image with false, and one
                // OTA_CMD_UPDATE(1) is sent afterwards: to the second device if it reports itself
                // primary, otherwise to the first.
                _dev1.writeFlashOTA2(origin, false);
                _dev1.log("write_1_dev_DSP_PARAM_time_spent="
                    + DateTime.Now.Subtract(dt).TotalSeconds.ToString());

                // A 200 ms pause for BLE112 before the second device is queried.
                if (_ct == ConnectionType.BLE112)
                {
                    System.Threading.Thread.Sleep(200);
                }
                GRS_STATUS2 gs2 = _dev2.send_OTA_CMD_GRS_STATUS2();
                _dev1.log("grs2=" + gs2.ToString());
                _dev2.writeFlashOTA2(origin, false);
                if (gs2 == GRS_STATUS2.GRS_L_Primary || gs2 == GRS_STATUS2.GRS_R_Primary)
                {
                    _dev2.send_OTA_CMD_UPDATE(1);
                }
                else
                {
                    _dev1.send_OTA_CMD_UPDATE(1);
                }
                _dev1.log("write_2_dev_DSP_PARAM_time_spent="
                    + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
            }
            else
            {
                // Single device on a non-SPP link: one write with true, as on SPP when the device
                // reports no GRS side.
                _dev1.writeFlashOTA2(origin, true);
                _dev1.log("write_1_DSP_PARAM_time_spent=" + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
            }
            Console.WriteLine("write_DSP_PARAM_time_spent="
                + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
            // The written image becomes the new baseline, so hasModified reports false until
            // another parameter changes.
            _listBuf_DSP1 = origin;
        }
        /// <summary>
        /// Loads DSP_PARAM from an image file instead of a device; ReadImageFile is used with
        /// false, and the file must contain at least one image and a DSP_PARAM entry, otherwise it
        /// throws before the buffer is touched.
        /// </summary>
        public void readFlash_from_file(string filename)
        {
            byte[] bar = File.ReadAllBytes(filename);

            ReadImageFile rif = new ReadImageFile(bar, false);
            if (rif._listImageInfo.Count == 0)
            {
                throw new Exception("no_image");
            }
            ReadImageFile.ImageInfo ii = rif.getImageInfo(FileSystemTable.ImageName.DSP_PARAM);
            if (ii == null)
            {
                throw new Exception("no_DSP_PARAM");
            }
            Console.WriteLine("readFlash_from_file1=" + bar.Length.ToString());
            // A new list is built from the image data and then parsed into AudioParams; the
            // customer buffer is left as it was.
            _listBuf_DSP1 = new List<byte>();
            _listBuf_DSP1.AddRange(ii.data);
            AudioParams.getAudioParams().readFlashData(_listBuf_DSP1);
            Console.WriteLine("readFlash_from_file2=" + ii.data.Length.ToString());
        }
        /// <summary>
        /// Accepts an MMI image pair from a caller: the DSP bytes become the buffer and are parsed
        /// into AudioParams, the cached customer flash data is dropped, and the supplied Cust_Image
        /// is applied. Errors from required customer items propagate to the caller here, unlike in
        /// readFlash.
        /// </summary>
        public void loadImage(WeldaRex.enum_struct.Cust_Image ci, byte[] dsp_param)
        {
            _ci_mmi = ci;
            _listBuf_DSP1 = new List<byte>();
            _listBuf_DSP1.AddRange(dsp_param);
            AudioParams.getAudioParams().readFlashData(_listBuf_DSP1);
            _listBuf_CUST1 = null;
            loadCustData(_ci_mmi);
        }


        /// <summary>
        /// Runs the chip and image compatibility checks only when a local MMI v2 image is loaded;
        /// otherwise it does nothing.
        /// </summary>
        public void checkFromMMIV2()
        {
            if (_is_from_mmi_v2 && _listBuf_DSP1 != null)
            {
                DSP_Param_Image img = new DSP_Param_Image(_listBuf_DSP1.ToArray());
                uint chip_id = _dev1.getChipID();
                VersionCheckUtil.checkImageData(img._img_header, chip_id);

                VersionCheckUtil.checkChipImageVersion(chip_id, img.toVersionText());
            }
        }

        /// <summary>
        /// Reads both device images into the buffers. The MMI v2 check runs first, so if it throws
        /// no flash is read and nothing is replaced.
        /// </summary>
        public void readFlash()
        {
            checkFromMMIV2();

            
            // The table supplies the DSP_PARAM and CUST_DEFAULT partitions used by the two reads
            // below; 600000 is passed to every flash read in this class.
            _fst = _dev1.send_OTA_CMD_GET_FILESYSTEM_TABLE();
            if (_fst == null)
            {
                throw new Exception("No Response");
            }
            DateTime dt = DateTime.Now;
            // With a local MMI v2 image, the device image is used directly only when table version
            // and parameter count match; otherwise the device image is merged into the local one
            // and the merged image is used.
            if (_is_from_mmi_v2 && _listBuf_DSP1 != null)
            {
                List<byte> lbuf = _dev1.readFlash(_fst.DSP_PARAM, 600000);
                DSP_Param_Image dev_img = new DSP_Param_Image(lbuf.ToArray());
                DSP_Param_Image local_img = new DSP_Param_Image(_listBuf_DSP1.ToArray());
                if (dev_img.TblVer != local_img.TblVer || dev_img.getParamCount() != local_img.getParamCount())
                {
                    local_img.merge(dev_img);
                    _listBuf_DSP1 = local_img.toImageData();
                }
                else
                {
                    _listBuf_DSP1 = lbuf;
                }
            }
            else
            {
                _listBuf_DSP1 = _dev1.readFlash(_fst.DSP_PARAM, 600000);
            }
            
            Console.WriteLine("read_DSP_PARAM1_time_spent=" + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
            _dev1.log("read_DSP_PARAM1_time_spent=" + DateTime.Now.Subtract(dt).TotalSeconds.ToString());

            // AudioParams must be loaded before the customer data, because loadCustData writes
            // into the same AudioParams object.
            AudioParams.getAudioParams().readFlashData(_listBuf_DSP1);
            _dev1.log("load_param_OK");

            dt = DateTime.Now;
            _listBuf_CUST1 = _dev1.readFlash(_fst.CUST_DEFAULT, 600000);
            Console.WriteLine("read_Cust1_time_spent="
                + DateTime.Now.Subtract(dt).TotalSeconds.ToString());
            _dev1.log("load_CUST_OK");

            // The no-argument overload is used here, so a damaged customer image is logged instead
            // of failing the whole read.
            loadCustData();
        }

        /// <summary>
        /// Writes the BLE enable flag and, when the device reports GRS_L or GRS_R, enters OTA mode,
        /// hands over and writes the flag again. Clearing the cache first makes the next
        /// getCustData read back the new value.
        /// </summary>
        public void writeCustDataSPP(bool is_ble_enable)
        {
            if(_ct != ConnectionType.SPP)
            {
                throw new Exception("Only SPP can enable/disable BLE");
            }
            _listBuf_CUST1 = null;
            writeCustData(is_ble_enable);
            GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
            Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
            if(gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
            {
                if(!_dev1.send_OTA_MODE(true))
                {
                    throw new Exception("Enter OTA Mode fail");
                }
                Console.WriteLine("OTA_CMD_HANDOVER_doing");
                if (!_dev1.send_OTA_CMD_HANDOVER())
                {
                    throw new Exception("OTA_CMD_HANDOVER fail");
                }
                Console.WriteLine("OTA_CMD_HANDOVER_OK");
                writeCustData(is_ble_enable);
            }
        }

        /// <summary>
        /// Always reads CUST_DEFAULT from the device rather than the cache, changes only the
        /// ble_enable item in section 12, and writes the whole image back with true.
        /// </summary>
        public void writeCustData(bool is_ble_enable)
        {
            _fst = _dev1.send_OTA_CMD_GET_FILESYSTEM_TABLE();
            if (_fst == null)
            {
                throw new Exception("No Response");
            }

            List<byte> lbuf = _dev1.readFlash(_fst.CUST_DEFAULT, 600000);
            WeldaRex.enum_struct.Cust_Image ci = new WeldaRex.enum_struct.Cust_Image();
            ci.loadImage(lbuf);
            ci._dicCs[12].getItem("ble_enable").value_bin = (is_ble_enable ? "1" : "0");

            List<byte> write_buf = ci.toImageData();
            _dev1.writeFlashOTA2(write_buf, true);
        }

        /// <summary>
        /// Returns the cached customer image if present; otherwise reads CUST_DEFAULT once and
        /// caches it until it is cleared again.
        /// </summary>
        public List<byte> getCustData()
        {
            if (_listBuf_CUST1 != null)
            {
                return _listBuf_CUST1;
            }
            
            _fst = _dev1.send_OTA_CMD_GET_FILESYSTEM_TABLE();
            if (_fst == null)
            {
                throw new Exception("No Response");
            }
            _listBuf_CUST1 = _dev1.readFlash(_fst.CUST_DEFAULT, 600000);
            return _listBuf_CUST1;
        }

        /// <summary>
        /// Does nothing when no customer image is cached; any error while parsing or applying it
        /// goes to the device error log and is not rethrown.
        /// </summary>
        private void loadCustData()
        {
            try
            {
                if (_listBuf_CUST1 == null)
                {
                    return;
                }

                Cust_Image ci = new Cust_Image();
                ci.loadImage(_listBuf_CUST1);
                loadCustData(ci);

            }
            catch (Exception ex)
            {
                _dev1.error(ex);
            }
        }

        /// <summary>
        /// Copies customer settings into AudioParams. dual_mic, voice_mic_channel, a2dp_vol and
        /// sco_vol must exist, or the exception propagates and is_load_cust_image stays unchanged.
        /// </summary>
        private void loadCustData(Cust_Image ci)
        {
            AudioParams ap = AudioParams.getAudioParams();

            ap.dual_mic = ci.getItem(23, "dual_mic").getValueStr().Equals("1");
            _dev1.log("dual_mic=" + ap.dual_mic.ToString());

            ap.voice_mic_channel = ci.getItem(25, "voice_mic_channel").getValueByte();
            _dev1.log("voice_mic_channel=" + ap.voice_mic_channel.ToString());

            ap.a2dp_vol = ci.getItem(13, "a2dp_vol").getValueByte();
            _dev1.log("a2dp_vol=" + ap.a2dp_vol.ToString());

            ap.sco_vol = ci.getItem(13, "sco_vol").getValueByte();
            _dev1.log("sco_vol=" + ap.sco_vol.ToString());
            // Each optional item is reset to false or 0 before its lookup, so an image that lacks
            // it leaves the default rather than a value from a previous device.
            ap.dig_ana_mic_mix = false;
            try
            {
                ap.dig_ana_mic_mix = ci.getItem(25, "dig_ana_mic_mix").getValueStr().Equals("1");
                _dev1.log("dig_ana_mic_mix=" + ap.dig_ana_mic_mix.ToString());
            }
            catch (Exception){}
            ap.ht_mic_channel = 0;
            try
            {
                ap.ht_mic_channel = ci.getItem(25, "ht_mic_channel").getValueByte();
                _dev1.log("ht_mic_channel=" + ap.ht_mic_channel.ToString());
            }
            catch (Exception) {}
            ap.use_digital_mic = 0;
            try
            {
                ap.use_digital_mic = ci.getItem(25, "use_digital_mic").getValueByte();
                _dev1.log("use_digital_mic=" + ap.use_digital_mic.ToString());
            }
            catch (Exception) { }
            ap.use_dmic_for_voice = false;
            try
            {
                ap.use_dmic_for_voice = ci.getItem(25, "use_dmic_for_voice").getValueStr().Equals("1");
                _dev1.log("use_dmic_for_voice=" + ap.use_dmic_for_voice.ToString());
            }
            catch (Exception) { }
            // Set last, so it only becomes true once all required items have been read.
            ap.is_load_cust_image = true;
        }
        public BLE112DevObj getBLE112DevObj()
        {
            return _ble112dev;
        }

        public BLE267Obj getBLE267Obj()
        {
            return _ble267dev;
        }
        /// <summary>
        /// Clears the buffers before opening the port; no device is connected yet, and connectBLE
        /// attaches one later.
        /// </summary>
        public void openBLE267(String com)
        {
            clearData();
            _ble267dev.open(com);
            _ct = ConnectionType.BLE267;
        }
        public void openBLE112(String com)
        {
            clearData();
            _ble112dev.open(com);
            _ct = ConnectionType.BLE112;
        }

        /// <summary>
        /// Opens a HID link and checks that the device answers. FT260 adapters are refused after
        /// connecting, YSTech adapters are first switched into DFU mode, and the first read command
        /// is retried once before the link counts as dead.
        /// </summary>
        public void openHID(string com)
        {
            clearData();
            _hid.connect(com);
            _ct = ConnectionType.HID;
            _isTwoPort = false;
            if(_hid.getVendorType() == HID.VendorType.FT260)
            {
                throw new Exception("not_support_HID=" + _hid.getVendorType().ToString());
            }
            if(_hid.getVendorType() == HID.VendorType.YSTech)
            {
                _hid.ystech_DFU_mode(true);
            }

            _dev1.enableHIDMode(_hid);
            if (!_dev1.send_OTA_CMD_IOCTL_READ_MAX_LEN(0xF0).IS_OK)
            {
                LogBinMsg.getLog().log("retry_first_command==============================");
                if (!_dev1.send_OTA_CMD_IOCTL_READ_MAX_LEN(0xF0).IS_OK)
                {
                    throw new Exception("No Response");
                }
            }
        }
        /// <summary>
        /// Clears the EQ and disconnects before closing the adapter, so devices are released while
        /// the port is still usable.
        /// </summary>
        public void closeBLE()
        {
            AudioParams.getAudioParams().clearEQ();
            disconnectBLE();
            if(_ct == ConnectionType.BLE267)
            {
                _ble267dev.close();
            }
            else if (_ct == ConnectionType.BLE112)
            {
                _ble112dev.close();
            }
            else if (_ct == ConnectionType.HID)
            {
                if (_hid.IsConnected)
                {
                    _hid.close();
                }
            }
        }

        /// <summary>
        /// The flag is cleared first, so the link counts as down even if a disconnect below throws;
        /// errors are logged and swallowed.
        /// </summary>
        public void disconnectBLE()
        {
            _isConnecting = false;
            try
            {
                if (_ct == ConnectionType.BLE267)
                {
                    _ble267dev.disconnect(_dev1.getBLE267Connection());
                    _ble267dev.disconnect(_dev2.getBLE267Connection());
                }
                else if (_ct == ConnectionType.BLE112)
                {
                    _ble112dev.disconnect(_dev1.getBLE112Connection());
                    _ble112dev.disconnect(_dev2.getBLE112Connection());
                    // After the two known handles, every other handle from 0 to 7 is disconnected
                    // too; with handles 0 and 1 this covers 2 through 7.
                    for (byte i = 0; i < 8; i++)
                    {
                        if (i != _dev1.getBLE112Connection() && i != _dev2.getBLE112Connection())
                        {
                            _ble112dev.disconnect(i);
                        }
                    }
                }
                else if (_ct == ConnectionType.HID)
                {
                    if (_hid.IsConnected)
                    {
                        _dev1.send_REMOTE_SET_MODE(false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBinMsg.getLog().writeError(ex);
            }
           
        }
        /// <summary>
        /// Leaves remote mode and sends the disconnect-all value 0xff; errors are only logged.
        /// </summary>
        public void disconnectHID()
        {
            try
            {
                _dev1.send_REMOTE_SET_MODE(false);
                _dev1.send_TX_DG_DISCONNECT_EX(0xff);//disconnect all
            }
            catch (Exception ex)
            {
                LogBinMsg.getLog().writeError(ex);
            }
        }
        /// <summary>
        /// Creates a remote connection through the HID dongle and waits for it. The link counts as
        /// down during the attempt and is marked live only after remote mode, a read command and
        /// OTA mode have been sent.
        /// </summary>
        public void connectHID(byte[] bd_addr)
        {
            _dev1.clearCacheData();
            byte btContype = 0;
            byte addr_type = 0xff;
            _isConnecting = false;
            _dev1.send_TX_DG_CREATE_CONNECT_EX(btContype, addr_type, bd_addr);

            DateTime dt_start = DateTime.Now;
            bool isConnected = false;
            // The elapsed time is checked before each 2-second sleep, so the status is polled at
            // most five times, at roughly 2, 4, 6, 8 and 10 seconds.
            while (DateTime.Now.Subtract(dt_start).TotalSeconds < 10)
            {
                System.Threading.Thread.Sleep(2000);
                isConnected = _dev1.get_IS_REMOTE_CONNECTED();
                if (isConnected)
                {
                    // After a first positive poll it waits another second and polls again, and
                    // that second result decides success.
                    System.Threading.Thread.Sleep(1000);
                    isConnected = _dev1.get_IS_REMOTE_CONNECTED();
                    break;
                }
            }
            LogBinMsg.getLog().log("isConnected=" + isConnected.ToString());
            if (isConnected)
            {
                _dev1.log("force_change_to_REMOTE");
                _dev1.send_REMOTE_SET_MODE(true, 3000);
                if (!_dev1.send_OTA_CMD_IOCTL_READ_MAX_LEN(0xF0,2680).IS_OK)
                {
                    throw new Exception("No Response");
                }
                _dev1.send_OTA_MODE(true);
                _isConnecting = true;
                return;
            }

            // Reached when no poll reported a connection within the time limit.
            throw new Exception("Not connect yet");
        }

        public bool isSupportAWCS()
        {
            return _ble112dev.isSupportAWCS();
        }
        
        /// <summary>
        /// Connects one BLE device through the already opened adapter and binds the returned handle
        /// to the first or second DeviceObj.
        /// </summary>
        public void connectBLE(byte[] bd_addr, bool isSecond, byte addr_type)
        {
            DeviceObj dev = (isSecond ? _dev2 : _dev1);
            if (_ct == ConnectionType.BLE112)
            {
                byte connection = _ble112dev.connect(bd_addr, addr_type);
                dev.enableBLEMode(_ble112dev);
                dev.setBLE112Connection(connection);
            }
            else if (_ct == ConnectionType.BLE267)
            {
                try
                {
                    byte[] connection = _ble267dev.connect(bd_addr, 0);
                    dev.enableBLEMode(_ble267dev);
                    dev.setBLE267Connection(connection);
                }
                catch (Exception ex)
                {
                    // A BLE267 failure is logged on the first device and rethrown with a prompt to
                    // try again; BLE112 failures propagate unchanged.
                    _dev1.error(ex);
                    throw new Exception("Please Try Again.\n" + ex.Message);
                }
            }
            else
            {
                throw new Exception("not_BLE_connection_type=" + _ct.ToString());
            }

            // Connecting the second device turns two-port mode on, while a later call for the
            // first turns it off, so the first device should be connected before the second.
            _isTwoPort = isSecond;
            _isConnecting = true;
        }

        /// <summary>
        /// Resets buffers and BLE mode, then opens a single port; SPP uses openSPP, any other type
        /// the plain open call with false and true.
        /// </summary>
        public void openOnePort(ConnectionType ct, String com1, int baudrate)
        {
            clearData();
            _dev1.disableBLEMode();
            if (ct == ConnectionType.SPP)
            {
                if (!_dev1.openSPP(com1, baudrate, true))
                {
                    throw new Exception("open port fail, port name : " + com1);
                }
            }
            else if (!_dev1.open(com1, baudrate, false, true))
            {
                throw new Exception("open port fail, port name : " + com1);
            }
            _ct = ct;
            _isTwoPort = false;
            _isConnecting = true;
        }

        /// <summary>
        /// Both devices are opened at the same baud rate; the type and flags are stored only after
        /// both succeed, so a failure leaves the previous connection type in place.
        /// </summary>
        public void openTwoPort(ConnectionType ct, String com1, String com2, int baudrate)
        {
            clearData();
            _dev1.disableBLEMode();
            if (!_dev1.open(com1, baudrate, false, true))
            {
                throw new Exception("open port fail, port name : " + com1);
            }
            _dev2.disableBLEMode();
            if (!_dev2.open(com2, baudrate, false, true))
            {
                throw new Exception("open port fail, port name : " + com2);
            }
            _ct = ct;
            _isTwoPort = true;
            _isConnecting = true;
        }
        /// <summary>
        /// Forgets everything read from the previous device. The DSP buffer survives in MMI v2 mode
        /// because readFlash merges that local image with the device image.
        /// </summary>
        private void clearData()
        {
            if (!_is_from_mmi_v2)
            {
                _listBuf_DSP1 = null;
            }
            _listBuf_CUST1 = null;

            _mcu_version = "";
            _dsp1_version = "";
            _dsp2_version = "";
        }

        public void loadDevInfo()
        {
        }

        /// <summary>
        /// UART and SPP go through closeTwoPort and all BLE and HID variants through closeBLE; any
        /// other type closes nothing.
        /// </summary>
        public void closeAllPort()
        {
            if (_ct == ConnectionType.UART || _ct == ConnectionType.SPP)
            {
                closeTwoPort();
            }
            else if (_ct == ConnectionType.BLE || _ct == ConnectionType.BLE112 || _ct == ConnectionType.BLE267 || _ct == ConnectionType.HID)
            {
                closeBLE();
            }
        }


        /// <summary>
        /// Closes both devices regardless of two-port mode; the EQ is kept in MMI v2 mode, matching
        /// the buffer that clearData keeps.
        /// </summary>
        public void closeTwoPort()
        {
            if (!_is_from_mmi_v2)
            {
                AudioParams.getAudioParams().clearEQ();
            }
            _isConnecting = false;
            _dev1.close(false);
            _dev2.close(false);
        }

        /// <summary>
        /// Queues filled by the queue methods and drained by executeDspCommand, trialRunAll and
        /// updateTable; only clearDspCommandQueue empties all three.
        /// </summary>
        public List<DspCommand> _listDspCmd = new List<DspCommand>();
        public List<Dictionary<string, Object>> _listDictEqTable = new List<Dictionary<string, object>>();
        public List<MbDrcTable> _listMbDrcTable = new List<MbDrcTable>();

        /// <summary>
        /// One queued parameter write: a supported index with its value, or a special bypass mode
        /// selected by the type.
        /// </summary>
        public class DspCommand
        {
            public uint supported = 0;
            public uint value = 0;
            public string name = null;

            DspCommandType _type = DspCommandType.normal;
            public DspCommandType DspCmdType
            {
                get { return _type; }
            }
            /// <summary>
            /// The type-only constructor leaves index, value and name at their defaults, which the
            /// special modes do not use.
            /// </summary>
            public DspCommand(DspCommandType type)
            {
                _type = type;
            }
            public DspCommand(uint u, uint v, String n)
            {
                supported = u;
                value = v;
                name = n;
            }
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("name=").Append(name).Append(",");
                sb.Append("supported=").Append(supported).Append(",");
                sb.Append("value=").Append(value);
                return sb.ToString();
            }
        }

        /// <summary>
        /// A table id with its parameter words, sent as one CONFIG_WRITE_TBL and WRITE_TBL pair.
        /// </summary>
        public class MbDrcTable
        {
            public byte table_id;
            public List<byte[]> list_param;
        }

        public void clearDspCommandQueue()
        {
            _listDspCmd.Clear();
            _listDictEqTable.Clear();
            _listMbDrcTable.Clear();
        }

        /// <summary>
        /// Queues the value stored in AudioParams for a named parameter. An unknown name makes
        /// Enum.Parse throw; a known name without an attribute entry throws; a parameter without a
        /// tuning value is skipped and returns 0, the same number a queued zero would return.
        /// </summary>
        public uint queueDspCommand(String name)
        {
            AudioParams.ParamName key = (AudioParams.ParamName)Enum.Parse(typeof(AudioParams.ParamName), name);
            if (!AudioParamsOption.getAudioParamsOption()._dicParamAttr.ContainsKey(key))
            {
                throw new Exception("Supported not found : " + name);
            }

            uint idx = AudioParamsOption.getAudioParamsOption()._dicParamAttr[key].Supported;
            if (!AudioParams.getAudioParams()._dicTuningParams.ContainsKey(name))
            {
                Console.WriteLine("not_data_to_trial_run=" + name);
                return 0;
            }
            uint val = AudioParams.getAudioParams()._dicTuningParams[name];
            _listDspCmd.Add(new DspCommand(idx, val, name.ToString()));
            return val;
        }

        public void queueDspCommand(System.Windows.Forms.Control c, String name, bool is_force_queue = false)
        {
            // Disabled or hidden controls are skipped unless forced, so settings the screen does
            // not currently show are not sent.
            if (!is_force_queue)
            {
                if (!c.Enabled)
                {
                    return;
                }
                if (!c.Visible)
                {
                    return;
                }
            }

            AudioParams.ParamName key = (AudioParams.ParamName)Enum.Parse(typeof(AudioParams.ParamName), name);
            if (!AudioParamsOption.getAudioParamsOption()._dicParamAttr.ContainsKey(key))
            {
                throw new Exception("Supported not found : " + name);
            }
            queueDspCommand(c, key);

        }

        /// <summary>
        /// The dictionary indexer throws if the parameter has no attribute entry.
        /// </summary>
        public uint getSupportedIndex(AudioParams.ParamName name)
        {
            return AudioParamsOption.getAudioParamsOption()._dicParamAttr[name].Supported;
        }
        /// <summary>
        /// Queues an explicit value without consulting AudioParams or any control.
        /// </summary>
        public void queueDspCommand(AudioParams.ParamName name, uint val)
        {
            AudioParamsOption.DspParamAttr ud = AudioParamsOption.getAudioParamsOption()._dicParamAttr[name];
            _listDspCmd.Add(new DspCommand(ud.Supported, val, name.ToString()));
        }



        /// <summary>
        /// Converts a control's state to a value and queues it. Other control types are only logged
        /// and nothing is queued.
        /// </summary>
        public void queueDspCommand(System.Windows.Forms.Control c, AudioParams.ParamName name)
        {
            uint idx = AudioParamsOption.getAudioParamsOption()._dicParamAttr[name].Supported;
            if (c is System.Windows.Forms.ComboBox)
            {
                System.Windows.Forms.ComboBox cb = c as System.Windows.Forms.ComboBox;
                if (cb == null)
                {
                    return;
                }
                if (cb.SelectedValue == null)
                {
                    throw new Exception(name.ToString() + " empty!");
                }
                // The selected value is parsed as an unsigned decimal string, so combo boxes must
                // be bound to numeric values.
                uint val = Convert.ToUInt32(cb.SelectedValue.ToString());
                Console.WriteLine(name.ToString() + "=" + idx.ToString() + "," + val.ToString());
                _listDspCmd.Add(new DspCommand(idx, val, name.ToString()));
            }
            else if (c is System.Windows.Forms.CheckBox)
            {
                System.Windows.Forms.CheckBox cx = c as System.Windows.Forms.CheckBox;
                Console.WriteLine(name.ToString() + "=" + idx.ToString() + "," + cx.Checked.ToString());
                // A checked box queues 1 and an unchecked one 0; the exceptions below override
                // this.
                uint val = Convert.ToUInt32(cx.Checked);
                // For these two settings the box meaning is inverted: checked queues 0, unchecked
                // 1.
                if (name == AudioParams.ParamName.DMHpfDis || name == AudioParams.ParamName.SpkNRHpfDis)
                {
                    val = cx.Checked ? (uint)0 : (uint)1;
                }
                // A checked box queues a value chosen by microphone type: mic3 gives 3, dual 1,
                // beamforming 2, and any other type 0, the same as unchecked.
                if (name == AudioParams.ParamName.JNRC2_Enable)
                {
                    val = 0;
                    if (cx.Checked)
                    {
                        if (AudioParams.getAudioParams().mic_type == AudioParams.MIC_Type.mic3)
                        {
                            val = 3;
                        }
                        else if (AudioParams.getAudioParams().mic_type == AudioParams.MIC_Type.dual)
                        {
                            val = 1;
                        }
                        else if (AudioParams.getAudioParams().mic_type == AudioParams.MIC_Type.beamforming)
                        {
                            val = 2;
                        }
                    }
                }
                _listDspCmd.Add(new DspCommand(idx, val, name.ToString()));
            }
            else if (c is System.Windows.Forms.NumericUpDown)
            {
                System.Windows.Forms.NumericUpDown nud = c as System.Windows.Forms.NumericUpDown;
                Console.WriteLine(name.ToString() + "=" + idx.ToString() + "," + nud.Value.ToString());
                uint val = 0;
                if (name == AudioParams.ParamName.H_DrcThd)
                {
                    // The threshold is sent as its magnitude, so -20 in the control queues 20.
                    val = (uint)(Math.Abs(Convert.ToInt32(nud.Value)));
                }
                else if (name == AudioParams.ParamName.H_DrcInvRatio)
                {
                    // The ratio is sent as 2^23 divided by the control value, so 4 queues 8388608
                    // / 4 = 2097152.
                    val = (uint)(Math.Pow(2, 23) / Convert.ToDouble(nud.Value));
                }
                else
                {
                    // Any other numeric value is converted directly; Convert.ToUInt32 throws
                    // OverflowException for a negative value.
                    val = Convert.ToUInt32(nud.Value);
                }
                _listDspCmd.Add(new DspCommand(idx, val, name.ToString()));
            }
            else
            {
                Console.WriteLine(c.GetType().ToString() + " not supported");
            }
        }

        /// <summary>
        /// Converts each word to its four BitConverter bytes and zeroes the fourth, keeping 24
        /// bits; on a little-endian host 0x01234567 becomes 67 45 23 00.
        /// </summary>
        private List<byte[]> toListByte(List<uint> list)
        {
            List<byte[]> listByte = new List<byte[]>();
            foreach (uint i in list)
            {
                byte[] bar = BitConverter.GetBytes(i);
                bar[3] = 0;
                listByte.Add(bar);
            }
            return listByte;
        }

        /// <summary>
        /// Queues the list as given, with no length check, unlike queueMbDrcTable.
        /// </summary>
        public void queueVolTable(byte table_id, List<byte[]> list)
        {
            MbDrcTable mdt = new MbDrcTable();
            mdt.table_id = table_id;
            mdt.list_param = list;
            _listMbDrcTable.Add(mdt);
        }
        public void queueMbDrcTable(byte table_id, List<uint> list)
        {
            // Only 28 (3*9+1) or 65 (4*16+1) words are accepted; any other length is dropped
            // without an error.
            if (list.Count != (3 * 9 + 1) && list.Count != (4 * 16 + 1))
            {
                return;
            }
            MbDrcTable mdt = new MbDrcTable();
            mdt.table_id = table_id;
            mdt.list_param = toListByte(list);
            _listMbDrcTable.Add(mdt);
        }

        /// <summary>
        /// Stores the EQ request for a later trialRunAll; a null left channel queues nothing, and
        /// the right channel key is added only when there is data, which executeEqTable checks.
        /// </summary>
        public void queueEqTable(EQ_Type eqt, EQ_Data eq_data_l, EQ_Data eq_data_r)
        {
            if (!IsConnecting)
            {
                throw new Exception("No connection");
            }
            if (eq_data_l == null)
            {
                return;
            }
            Dictionary<String, Object> dic = new Dictionary<string, object>();
            dic["eqt"] = eqt;
            dic["eq_data_l"] = eq_data_l;
            if (eq_data_r != null)
            {
                dic["eq_data_r"] = eq_data_r;
            }

            _listDictEqTable.Add(dic);
        }

        /// <summary>
        /// Sends the tables to the first device and also runs the queued parameter commands, then
        /// repeats on the other side after an SPP handover and on the second device in two-port
        /// mode.
        /// </summary>
        public void updateTable(List<MbDrcTable> list)
        {
            if (!IsConnecting)
            {
                throw new Exception("No connection");
            }
            updateTable(_dev1, list, true);
            if (_ct == ConnectionType.SPP)
            {
                GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
                Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
                if (gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
                {
                    if (!_dev1.send_OTA_MODE(true))
                    {
                        throw new Exception("Enter OTA Mode fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_doing");
                    if (!_dev1.send_OTA_CMD_HANDOVER())
                    {
                        throw new Exception("OTA_CMD_HANDOVER fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_OK");

                    updateTable(_dev1, list, true);
                }
            }
            if (_isTwoPort)
            {
                updateTable(_dev2, list, true);
            }
        }

        /// <summary>
        /// Each table is configured, written and applied in that order. With isExeOnOff the queued
        /// commands are sent too but stay queued, because only executeDspCommand() clears them.
        /// </summary>
        public void updateTable(DeviceObj dev, List<MbDrcTable> list, bool isExeOnOff)
        {
            foreach (MbDrcTable table in list)
            {
                dev.send_DSP_CMD_CONFIG_WRITE_TBL(table.table_id);
                dev.send_DSP_CMD_WRITE_TBL(table.list_param);
                dev.send_DSP_CMD_UPDATE_IIR_EQ();
            }
            if (isExeOnOff)
            {
                executeDspCommand(dev);
            }
        }
        public void updateEqTable(EQ_Type eqt, EQ_Data eq_data_l, EQ_Data eq_data_r)
        {
            if (!IsConnecting)
            {
                throw new Exception("No connection");
            }
            // As in queueEqTable, a null left channel means there is nothing to send; the right
            // channel is optional.
            if (eq_data_l == null)
            {
                return;
            }
            updateEqTable(_dev1, eqt, eq_data_l, eq_data_r);
            if (_ct == ConnectionType.SPP)
            {
                GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
                Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
                if (gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
                {
                    if (!_dev1.send_OTA_MODE(true))
                    {
                        throw new Exception("Enter OTA Mode fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_doing");
                    if (!_dev1.send_OTA_CMD_HANDOVER())
                    {
                        throw new Exception("OTA_CMD_HANDOVER fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_OK");
                    updateEqTable(_dev1, eqt, eq_data_l, eq_data_r);
                }
            }
            if (_isTwoPort)
            {
                updateEqTable(_dev2, eqt, eq_data_l, eq_data_r);
            }
        }
        /// <summary>
        /// Sends one EQ to one device in three steps: choose the table id from the EQ type, write
        /// the coefficients and apply them, then turn that EQ on. Types with no branch, such as
        /// audio_peak_table, use the user EQ table id 0.
        /// </summary>
        public void updateEqTable(DeviceObj dev, EQ_Type eqt, EQ_Data eq_data_l, EQ_Data eq_data_r)
        {
            byte type = WRITE_USER_DEF_EQ;
            if (eqt == EQ_Type.ht)
            {
                type = WRITE_HT_EQ;
            }
            else if (eqt == EQ_Type.voice_spk)
            {
                type = WRITE_VOICE_SPK_EQ;
            }
            else if (eqt == EQ_Type.voice_mic)
            {
                type = WRITE_VOICE_MIC_EQ;
            }
            else if (eqt == EQ_Type.voice_8k_spk)
            {
                type = WRITE_VOICE_8K_SPK_EQ;
            }
            else if (eqt == EQ_Type.voice_8k_mic)
            {
                type = WRITE_VOICE_8K_MIC_EQ;
            }
            else if (eqt == EQ_Type.audio_48k)
            {
                type = WRITE_AUDIO_48K_EQ;
            }
            else if (eqt == EQ_Type.sr1)
            {
                type = WRITE_AUDIO_SR_EQ;
            }
            else if (eqt == EQ_Type.sr2)
            {
                type = WRITE_AUDIO_SR2_EQ;
            }
            else if (eqt == EQ_Type.audio_88k)
            {
                type = WRITE_AUDIO_88K_EQ;
            }
            else if (eqt == EQ_Type.audio_96k)
            {
                type = WRITE_AUDIO_96K_EQ;
            }
            else if (eqt == EQ_Type.voice_mic2)
            {
                type = WRITE_VOICE_16K_MIC_EQ2;
            }
            else if (eqt == EQ_Type.voice_8k_mic2)
            {
                type = WRITE_VOICE_8K_MIC_EQ2;
            }
            else if (eqt == EQ_Type.spk_eq)
            {
                type = WRITE_SPK_EQ;
            }
            else if (eqt == EQ_Type.audio)
            {
                type = WRITE_USER_DEF_EQ;
            }
            else if (eqt == EQ_Type.audio_pre_44k)
            {
                type = WRITE_AUDIO_PRE_EQ;
            }
            else if (eqt == EQ_Type.audio_pre_48k)
            {
                type = WRITE_AUDIO_PRE_EQ;
            }
            else if (eqt == EQ_Type.voice_32k_mic)
            {
                type = WRITE_VOICE_32K_MIC_EQ;
            }
            // Only the left coefficients are sent for sr1, sr2, or when AudioParams asks for
            // single-channel EQ; otherwise the right coefficients follow the left ones in the same
            // write.
            bool isSet1Only = false;
            if (eqt == EQ_Type.sr1)
            {
                isSet1Only = true;
            }
            else if (eqt == EQ_Type.sr2)
            {
                isSet1Only = true;
            }
            if (AudioParams.getAudioParams().IsSingleChannelEQ)
            {
                isSet1Only = true;
            }

            dev.send_DSP_CMD_CONFIG_WRITE_TBL(type);
            List<byte[]> list_coef = new List<byte[]>();
            List<byte[]> list1 = eq_data_l.getCoef();

            list_coef.AddRange(list1);
            if (!isSet1Only && eq_data_r != null)
            {
                List<byte[]> list2 = eq_data_r.getCoef();
                list_coef.AddRange(list2);
            }
            dev.send_DSP_CMD_WRITE_TBL(list_coef);
            dev.send_DSP_CMD_UPDATE_IIR_EQ();
            // The speaker EQ is only written and applied; no switch-on command follows.
            if (eqt == EQ_Type.spk_eq)
            {
                return;
            }

            // The on/off command needs the EQ slot: 2 for ht, 3 for voice speaker EQs, 4 for voice
            // mic EQs, 1 otherwise; sr1 and sr2 return before any switch-on.
            byte eq_id = 1;
            byte on_off = 1;
            if (eqt == EQ_Type.ht)
            {
                eq_id = 2;
            }
            else if (eqt == EQ_Type.voice_spk)
            {
                eq_id = 3;
            }
            else if (eqt == EQ_Type.voice_mic)
            {
                eq_id = 4;
            }
            else if (eqt == EQ_Type.voice_mic2)
            {
                eq_id = 4;
            }
            else if (eqt == EQ_Type.voice_8k_spk)
            {
                eq_id = 3;
            }
            else if (eqt == EQ_Type.voice_8k_mic)
            {
                eq_id = 4;
            }
            else if (eqt == EQ_Type.voice_8k_mic2)
            {
                eq_id = 4;
            }
            else if (eqt == EQ_Type.voice_32k_mic)
            {
                eq_id = 4;
            }
            else if (eqt == EQ_Type.audio_48k)
            {
                eq_id = 1;
            }
            else if (eqt == EQ_Type.sr1)
            {
                return;
            }
            else if (eqt == EQ_Type.sr2)
            {
                return;
            }

            // Both pre-EQ types share one table id and are switched on through A_PreIIREQEna with
            // 10 and 1 instead of EQ_ON_OFF.
            if (type == WRITE_AUDIO_PRE_EQ)
            {
                dev.send_DSP_Command("A_PreIIREQEna", 8, new uint[] { 10, 1 });
            }
            else
            {
                dev.send_DSP_Command("EQ_ON_OFF", 62, new uint[] { eq_id, on_off });
            }
        }

        /// <summary>
        /// Table ids passed to send_DSP_CMD_CONFIG_WRITE_TBL; updateEqTable selects one of them for
        /// each EQ type.
        /// </summary>
        public static readonly byte WRITE_USER_DEF_EQ = 0;
        public static readonly byte WRITE_USER_DEF_ANC_IIR = 1;
        public static readonly byte WRITE_HT_EQ = 2;
        public static readonly byte WRITE_VOICE_SPK_EQ = 3;
        public static readonly byte WRITE_VOICE_MIC_EQ = 4;
        public static readonly byte WRITE_VOICE_MBDRC = 5;
        public static readonly byte WRITE_AUDIO_MBDRC = 6;
        public static readonly byte WRITE_VOICE_8K_SPK_EQ = 7;
        public static readonly byte WRITE_VOICE_8K_MIC_EQ = 8;
        public static readonly byte WRITE_AUDIO_48K_EQ = 9;
        public static readonly byte WRITE_AUDIO_SR_EQ = 10;
        public static readonly byte WRITE_VOICE_TX_MBDRC = 11;
        public static readonly byte WRITE_SCO_VOL = 12;
        public static readonly byte WRITE_AUDIO_SR2_EQ = 13;
        public static readonly byte WRITE_HT_MBDRC = 14;
        public static readonly byte WRITE_AUDIO_VOL_TBL = 15;
        public static readonly byte WRITE_HT_VOL = 16;
        public static readonly byte WRITE_AUDIO_88K_EQ = 17;
        public static readonly byte WRITE_AUDIO_96K_EQ = 18;
        public static readonly byte WRITE_LICENSE_KEY = 19;
        public static readonly byte WRITE_ANC_AUDIO_44K_EQ = 20;
        public static readonly byte WRITE_ANC_AUDIO_48K_EQ = 21;
        public static readonly byte WRITE_ANC_AUDIO_88K_EQ = 22;
        public static readonly byte WRITE_ANC_AUDIO_96K_EQ = 23;
        public static readonly byte WRITE_VOICE_16K_MIC_EQ2 = 24;
        public static readonly byte WRITE_VOICE_8K_MIC_EQ2 = 25;
        public static readonly byte WRITE_SPK_EQ = 26;
        public static readonly byte WRITE_AUDIO_PRE_EQ = 27;
        public static readonly byte WRITE_MP_ANC_FF = 28;
        public static readonly byte WRITE_MP_ANC_FB = 29;
        public static readonly byte WRITE_3BandDRC_EQ = 32;
        public static readonly byte WRITE_VOICE_32K_MIC_EQ = 33;

        /// <summary>
        /// EQ kinds accepted by queueEqTable and updateEqTable, each mapped there to a table id and
        /// an on/off slot.
        /// </summary>
        public enum EQ_Type : int
        {
            voice_spk = 0,
            voice_mic,
            voice_mic2,
            voice_32k_mic,
            audio,
            ht,
            voice_8k_spk,
            voice_8k_mic,
            voice_8k_mic2,
            audio_48k,
            audio_88k,
            audio_96k,
            sr1,
            sr2,
            audio_peak_table,
            spk_eq,
            audio_pre_44k,
            audio_pre_48k,
        }

        /// <summary>
        /// Switches HT on or off using the same order as the table updates: first device, repeat
        /// after an SPP handover on GRS_L or GRS_R, then the second device.
        /// </summary>
        public void HT_ON_OFF(bool isON)
        {
            _dev1.HT_ON_OFF(isON);
            if (_ct == ConnectionType.SPP)
            {
                GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
                Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
                if (gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
                {
                    if (!_dev1.send_OTA_MODE(true))
                    {
                        throw new Exception("Enter OTA Mode fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_doing");
                    if (!_dev1.send_OTA_CMD_HANDOVER())
                    {
                        throw new Exception("OTA_CMD_HANDOVER fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_OK");
                    _dev1.HT_ON_OFF(isON);
                }
            }
            if (_isTwoPort)
            {
                _dev2.HT_ON_OFF(isON);
            }
        }

        /// <summary>
        /// Sends everything queued, in order: parameter commands, EQ tables, then DRC tables.
        /// updateTable is given false so the commands are not sent twice, and no queue is cleared,
        /// so the same trial run can be repeated.
        /// </summary>
        public void trialRunAll()
        {
            executeDspCommand(_dev1);
            executeEqTable(_dev1);
            updateTable( _dev1, _listMbDrcTable, false);


            if (_ct == ConnectionType.SPP)
            {                
                GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
                Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
                if (gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
                {
                    if (!_dev1.send_OTA_MODE(true))
                    {
                        throw new Exception("Enter OTA Mode fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_doing");
                    if (!_dev1.send_OTA_CMD_HANDOVER())
                    {
                        throw new Exception("OTA_CMD_HANDOVER fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_OK");

                    executeDspCommand(_dev1);
                    executeEqTable(_dev1);
                    updateTable(_dev1, _listMbDrcTable, false);

                }
            }
            if (_isTwoPort)
            {
                executeDspCommand(_dev2);
                executeEqTable(_dev2);
                updateTable(_dev2, _listMbDrcTable, false);
            }
        }

        /// <summary>
        /// Replays each queued EQ request on the given device, passing the right channel only when
        /// it was queued.
        /// </summary>
        private void executeEqTable(DeviceObj dev)
        {
            foreach (Dictionary<string, object> ud in _listDictEqTable)
            {
                EQ_Type eqt = (EQ_Type)ud["eqt"];
                EQ_Data eq_l = (EQ_Data)ud["eq_data_l"];
                EQ_Data eq_r = null;
                if (ud.ContainsKey("eq_data_r"))
                {
                    eq_r = (EQ_Data)ud["eq_data_r"];
                }
                if (eq_l != null)
                {
                    LogBinMsg.getLog().log("[executeEqTable] EQ_Type=" + eqt.ToString());
                    updateEqTable(dev, eqt, eq_l, eq_r);
                    Console.WriteLine("update_eq_table=" + eqt.ToString());
                }
            }
        }

        /// <summary>
        /// Normal sends a SET_PARAMETER command; the other modes send command 38 with 11 followed
        /// by a mode pair, as executeDspCommand shows.
        /// </summary>
        public enum DspCommandType : int
        {
            normal = 0,
            dual_mic_primary_bypass_process = 1,
            dual_mic_reference_bypass_process = 2,
            dual_mic_normal_process = 3,
            dual_mic_talk_bypass_process = 4
        }

        /// <summary>
        /// Sends each queued command to one device and throws at the first failure, so later
        /// commands in the queue are not sent.
        /// </summary>
        private void executeDspCommand(DeviceObj dev) 
        {
            // Read once per call; if both were true the 279 remapping would win because it is
            // checked first.
            bool is279 = getConnectObj().Is279;
            bool is281 = getConnectObj().Is281;
            AudioParams.MIC_Type mic_type = AudioParams.getAudioParams().mic_type;
            foreach (DspCommand ud in _listDspCmd)
            {
                if (ud.DspCmdType == DspCommandType.normal)
                {
                    uint supported = ud.supported;

                    uint value = ud.value;
                    // On 279 and 281 chips the wind settings use their own indexes and the level
                    // is sent one lower, so WindNRLevel 3 on a 279 goes out as index 263 with
                    // value 2.
                    if(is279)
                    {
                        if(ud.name.Equals(AudioParams.ParamName.WindNRLevel.ToString()))
                        {
                            supported = 263;
                            value -= 1;
                        }
                        else if(ud.name.Equals(AudioParams.ParamName.WindBandwidth.ToString()))
                        {
                            supported = 264;
                        }
                    }
                    else if(is281)
                    {
                        if(ud.name.Equals(AudioParams.ParamName.WindNRLevel.ToString()))
                        {
                            supported = 243;
                            value -= 1;
                        }
                        else if (ud.name.Equals(AudioParams.ParamName.WindBandwidth.ToString()))
                        {
                            supported = 244;
                        }
                    }

                    // With dual or three-mic input the floor tracking speed also moves to a
                    // chip-specific index: 265 on 279, 245 on 281.
                    if (ud.name.Equals(AudioParams.ParamName.MicNRFloorTrackSpeed.ToString()))
                    {
                        if (mic_type == AudioParams.MIC_Type.dual || mic_type == AudioParams.MIC_Type.mic3)
                        {
                            if (is279)
                            {
                                supported = 265;
                            }
                            else if (is281)
                            {
                                supported = 245;
                            }
                        }
                    }

                    bool isSent = dev.send_DSP_Command("SET_PARAMETER_" + ud.name,
                        8,
                        new uint[] { supported, value });
                    Console.WriteLine(ud.name + "=" + (isSent ? "OK" : "FAI"));
                    if (!isSent)
                    {
                        throw new Exception("SET_DSP_PARAMETER fail, supported index : " + ud.supported.ToString()
                            + ",name : " + ud.name);
                    }
                }
                else if (ud.DspCmdType == DspCommandType.dual_mic_normal_process)
                {
                    // The bypass modes differ only in the last two words: 0,0 normal, 0,1 primary
                    // bypass, 1,1 reference bypass, 2,1 talk bypass.
                    if (!dev.send_DSP_Command("dual_mic_normal_process", 38,
                        new uint[]{11,0,0}))
                    {
                        throw new Exception("dual_mic_normal_process fail");
                    }
                }
                else if (ud.DspCmdType == DspCommandType.dual_mic_primary_bypass_process)
                {
                    if (!dev.send_DSP_Command("dual_mic_primary_bypass_process", 38,
                        new uint[] { 11, 0, 1 }))
                    {
                        throw new Exception("dual_mic_primary_bypass_process fail");
                    }
                }
                else if (ud.DspCmdType == DspCommandType.dual_mic_reference_bypass_process)
                {
                    if (!dev.send_DSP_Command("dual_mic_reference_bypass_process", 38,
                        new uint[] { 11, 1, 1 }))
                    {
                        throw new Exception("dual_mic_reference_bypass_process fail");
                    }
                }
                else if (ud.DspCmdType == DspCommandType.dual_mic_talk_bypass_process)
                {
                    if (!dev.send_DSP_Command("dual_mic_talk_bypass_process", 38,
                        new uint[] { 11, 2, 1 }))
                    {
                        throw new Exception("dual_mic_talk_bypass_process fail");
                    }
                }
            }
        }

        /// <summary>
        /// Sends the queue to the first device, with the SPP handover repeat, then to the second in
        /// two-port mode. A failure on the first device is logged and rethrown, leaving the queue
        /// intact; a failure on the second is only logged. The queue is cleared afterwards unless a
        /// stress test is running.
        /// </summary>
        public void executeDspCommand()
        {
            try
            {
                executeDspCommand(_dev1);
                if (_ct == ConnectionType.SPP)
                {
                    GRS_STATUS gs = _dev1.send_OTA_CMD_GRS_STATUS();
                    Console.WriteLine("dev1_GRS_STATUS=" + gs.ToString());
                    if (gs == GRS_STATUS.GRS_L || gs == GRS_STATUS.GRS_R)
                    {
                        if (!_dev1.send_OTA_MODE(true))
                        {
                            throw new Exception("Enter OTA Mode fail");
                        }
                        Console.WriteLine("OTA_CMD_HANDOVER_doing");
                        if (!_dev1.send_OTA_CMD_HANDOVER())
                        {
                            throw new Exception("OTA_CMD_HANDOVER fail");
                        }
                        Console.WriteLine("OTA_CMD_HANDOVER_OK");

                        executeDspCommand(_dev1);
                    }
                }
            }
            catch (Exception ex)
            {
                _dev1.error(ex);
                throw ex;
            }

            try
            {
                if (_isTwoPort)
                {
                    executeDspCommand(_dev2);
                }
            }
            catch (Exception ex)
            {
                _dev2.error(ex);
            }

            if (AudioParams.IS_STRESS_TEST == false)
            {
                _listDspCmd.Clear();
            }
        }

        /// <summary>
        /// Devices whose MCU version has the AWDC image format get the dedicated calibration
        /// command; others get a tracer text command whose reply is only logged.
        /// </summary>
        public void micCalibration(bool is_enable)
        {
            if (VersionCheckUtil.isImageFormatAWDC(_mcu_version))
            {
                if (!_dev1.send_MicCalibration(is_enable))
                {
                    throw new Exception("MicCalibration "
                        + (is_enable ? "on" : "off")
                        + " fail");
                }
            }
            else
            {
                string ret = _dev1.write_tracer_res("tracer widthtest "
                        + (is_enable ? "on" : "off")
                        + " 1");
                _dev1.log("response="+ret);                
            }
        }

        /// <summary>
        /// Measures voice system delay: AEC delay is set to zero, speech test 8 is started,
        /// calibration runs around speech test 1,3, and the result is then queried. The fixed waits
        /// add up to 5.6 seconds.
        /// </summary>
        public List<uint> testVoiceSystemDelay()
        {
            byte supported_index = 37;
            uint value = 0;
            if (!_dev1.send_DSP_Command("SET_PARAMETER_AECSysDelay", 
                8,
                new uint[] { supported_index, value }))
            {
                throw new Exception("Setup AEC System Delay to zero fail");
            }

            // Speech test 8 is sent after the delay is zeroed and before calibration is switched
            // on.
            if (!_dev1.send_DSP_CMD_SPEECH_TEST(new uint[] { 8 }))
            {
                throw new Exception("SEND SPEECH_TEST 8 fail");
            }
            micCalibration(true);
            System.Threading.Thread.Sleep(1000);
            if (!_dev1.send_DSP_CMD_SPEECH_TEST(new uint[] { 1, 3 }))
            {
                throw new Exception("SEND SPEECH_TEST 1 3 fail");
            }
            System.Threading.Thread.Sleep(3600);
            micCalibration(false);
            System.Threading.Thread.Sleep(1000);

            // The measurement is read from query address 1, and the returned list goes to the
            // caller unchanged.
            uint address = 1;

            return _dev1.send_DSP_Data_Query(address);
        }
    }
}
