/*
 * Reads, edits and rebuilds a customer-settings image. The image is a header followed by records,
 * each made of a one-byte id, a 16-bit length and a body. loadImage or the data constructor parses
 * the header, takes the version numbers from it, picks a matching field mapping and then walks the
 * records. Each record goes to a mapped Cust_Struct, to a typed section object (LED, button, IO
 * mux, voice key, dongle) or, when no parser knows the id, to raw unknown data. toImageData writes
 * all of these back as records sorted by id behind the header. Static helpers read or patch a raw
 * image buffer directly, without building an instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WeldaRex.enum_struct.gpio;
using WeldaRex.mmi_mapping;

namespace WeldaRex.enum_struct {
    public class Cust_Image : IImage {
        /// <summary>
        /// Mapped setting structs in mapping order. getParamCount, toListNameID_NoData and
        /// getStrIdNameList walk this list.
        /// </summary>
        private List<Cust_Struct> _listCs = new List<Cust_Struct>();
        /// <summary>
        /// The same structs keyed by cust_id, used to route records while reading and writing. If
        /// two structs share an id, the later one replaces the earlier one.
        /// </summary>
        public Dictionary<byte, Cust_Struct> _dicCs = new Dictionary<byte, Cust_Struct>();
        /// <summary>
        /// Ids of the records to write, in the order they were read or added. getImageBodyData
        /// sorts a copy, so this order does not affect the output.
        /// </summary>
        private List<byte> _listCustId = new List<byte>();
        /// <summary>
        /// Bodies of records whose id has no parser. They are kept byte for byte and written back
        /// unchanged, so records this class does not understand still survive a load and save.
        /// </summary>
        public Dictionary<byte, byte[]> _dicUnknowData = new Dictionary<byte, byte[]>();

        /// <summary>
        /// Record ids used in the image body. Some values are shared: LED_V2 and INT_TOUCH are both
        /// 36. Where ids collide, getImageBodyData and read decide by the order of their branches.
        /// </summary>
        public const byte CUST_IDS_BATTERY_SETTING = 5;
        public const byte CUST_IDS_CHARGER_SETTING = 6;
        public const byte CUST_IDS_POWER_MNG_SETTING = 7;
        public const byte CUST_IDS_POWER_SAVE_SETTING = 8;
        public const byte CUST_IDS_MMI_SETTING = 9;
        public const byte CUST_IDS_EXT1_SETTING = 10;
        public const byte CUST_IDS_BLE_MAIN_SETTING = 11;
        public const byte CUST_IDS_BT_MAIN_SETTING = 12;
        public const byte CUST_IDS_BT_MISC_SETTING = 13;
        public const byte CUST_IDS_CONNECTION_SETTING = 14;
        public const byte CUST_IDS_TWS_SETTING = 15;
        public const byte CUST_IDS_HS_HF_SETTING = 16;
        public const byte CUST_IDS_A2DP_SETTING = 17;
        public const byte CUST_IDS_FEATURE_SETTING = 18;

        public const byte CUST_IDS_AUDIO_FEAT_SETTING = 23;
        public const byte CUST_IDS_DAC_VOL_SETTING = 24;
        public const byte CUST_IDS_INT_CODEC_SETTING = 25;
        public const byte CUST_IDS_EXT_AMP_SETTING = 26;
        public const byte CUST_IDS_I2S_SETTING = 27;
        public const byte CUST_IDS_LINE_IN_SETTING = 28;
        public const byte CUST_IDS_NFC_FUNC_SETTING = 29;
        public const byte CUST_IDS_DBGIF_SETTINGS = 31;

        public const byte CUST_IDS_TEST_SETTING = 32;
        public const byte CUST_IDS_SYSTEM_DEBUG_SETTING = 33;
        public const byte CUST_IDS_SENSOR_MANAGER_SETTING = 34;
        public const byte CUST_IDS_SENSOR_PARAMETER_SETTING = 35;
        public const byte CUST_IDS_INT_TOUCH_SETTING = 36;

        public const byte CUST_IDS_CUST_INFO = 37;
        public const byte CUST_IDS_CUST_INFO_279 = 96;

        public const byte CUST_IDS_BUTTON_SETTING = 4;
        public const byte CUST_IDS_BUTTON2_SETTING = 132;
        public const byte CUST_IDS_DSP_FUNC_SETTING = 30;
        public const byte CUST_IDS_LED_SETTING = 2;
        public const byte CUST_IDS_LED_V2_SETTING = 36;

        public const byte CUST_IDS_LED_V3_SETTING = 50;
        public const byte CUST_IDS_LED_EXTERN_SETTING = 52;
        public const byte CUST_IDS_IO_MUX_SETTING = 51;
        public const byte CUST_IDS_NAME_SETTING_279 = 21;

        public const byte CUST_IDS_KWS_279 = 133;
        public const byte CUST_IDS_HA_SETTING = 134;
        public const byte CUST_IDS_AUDIO_DONGLE_SETTING = 144;
        public const byte CUST_IDS_AUDIO_DONGLE_SCAN_TABLE = 145;
        public const byte CUST_IDS_AUDIO_DONGLE_GAIN_TABLE = 146;

        /// <summary>
        /// Image header. It is null after clearData, and toImageData refuses to run while it is
        /// null.
        /// </summary>
        public img_header_data_t _img_header_data_t;
        /// <summary>
        /// Project number taken from the code header. Values 2, 3 and 4 switch the device name to
        /// record 21 and make the instance getBatteryPercent give up. Value 1 takes the sub-version
        /// from the record body.
        /// </summary>
        public byte _image_version_PRJ = (byte)1;
        /// <summary>
        /// Main and sub mapping versions. changeReferenceFile uses them to pick the field mapping
        /// and shows them in its error text.
        /// </summary>
        public byte _version = (byte)2;
        public byte _sub_version = (byte)6;
        public button_setting_s _button_setting;
        public button_setting_s _button_setting2;
        public MMI_LED _MMI_LED;
        public MMI_LEDV2 _MMI_LEDV2;
        public MMI_LEDV3 _MMI_LEDV3;
        public IO_MUX_SETTING _IO_MUX_SETTING;
        public vr_key_setting_s _vr_key_setting_s;
        public DongleState _DongleState;
        /// <summary>
        /// Fourth version byte, filled from the code header's HWAIF field. It is only set when a
        /// code header exists.
        /// </summary>
        public byte _sub2_verion = (byte)0;
        public const String DeviceLeft = "Left";
        public const String DeviceRight = "Right";
        public const String DeviceStereo = "Stereo";

        public int project_id;
        public int ct_setting_id;
        /// <summary>
        /// Mapping that changeReferenceFile selected. Its struct list replaces _listCs.
        /// </summary>
        public MMI_Mapping _mm;

        public Cust_Image() {
        }

        /// <summary>
        /// Parses an image using a struct list the caller supplies, instead of looking one up. Each
        /// struct is indexed and its old values are cleared before read fills them. _listCustId is
        /// filled by read as records appear.
        /// </summary>
        public Cust_Image(List<Cust_Struct> listCs, byte[] data) {
            this._listCs = listCs;
            foreach(Cust_Struct cs in this._listCs) {
                cs.has_parse = true;
                _dicCs[cs.cust_id] = cs;
                cs.clearData();
            }
            using(MemoryStream ms = new MemoryStream(data)) {
                BinaryReader br = new BinaryReader(ms);
                read(br);
            }
        }

        /// <summary>
        /// Builds a new image from structs whose values are held as strings. valueStr2value turns
        /// each string into its stored value, and any failure is rethrown. Every struct id goes
        /// into _listCustId so toImageData writes every struct.
        /// </summary>
        public Cust_Image(List<Cust_Struct> listCs, bool isConvertValue=true) {
            this._listCs = listCs;
            foreach(Cust_Struct cs in this._listCs) {
                if(isConvertValue) {
                    foreach (Cust_Struct.Cust_Struct_item item in cs.items) {
                        try {
                            item.valueStr2value();
                        } catch (Exception e) {
                            throw e;
                        }
                    }
                }
                cs.has_parse = true;
                _dicCs[cs.cust_id] = cs;
                _listCustId.Add(cs.cust_id);
            }
            // BitConverter packs these four bytes into the header's 32-bit signature field in
            // platform byte order. The header then gets format version 1, a zero CRC and image
            // version 1.2.
            byte[] _signature = new byte[] { 0x50, 0x58, 0x44, 0x43 };
            _img_header_data_t = new img_header_data_t();
            _img_header_data_t._signature = BitConverter.ToUInt32(_signature, 0);
            _img_header_data_t.format_version = 1;
            _img_header_data_t._crc16 = 0;
            _img_header_data_t.image_signature = BitConverter.ToUInt16(ImageSignature.CUST_DATA, 0);
            _img_header_data_t._image_version[0] = 1;
            _img_header_data_t._image_version[1] = 2;
        }

        /// <summary>
        /// Deep-copies by writing each typed section to bytes and parsing it again, so the copy
        /// shares no section object with the original. Unknown-data arrays are assigned, not
        /// cloned, so both images point at the same byte arrays.
        /// </summary>
        public Cust_Image copy() {
            Cust_Image img = new Cust_Image();
            foreach(Cust_Struct cs in _listCs) {
                Cust_Struct cs2 = cs.copy();
                img._listCs.Add(cs2);
                img._dicCs[cs2.cust_id] = cs2;
            }
            img._listCustId.AddRange(_listCustId);
            foreach(KeyValuePair<byte, byte[]> kvp in _dicUnknowData) {
                img._dicUnknowData[kvp.Key] = kvp.Value;
            }
            if (_img_header_data_t != null) {
                using (MemoryStream ms = new MemoryStream(_img_header_data_t.toBytes()))
                {
                    img._img_header_data_t = img_header_data_t.read(new BinaryReader(ms));
                }
            }
            if (_button_setting != null) {
                img._button_setting = button_setting_s.read(_button_setting.toImageData().ToArray());
            }
            if (_button_setting2 != null) {
                img._button_setting2 = button_setting_s.read(_button_setting2.toImageData().ToArray());
            }
            if (_MMI_LED != null) {
                img._MMI_LED = MMI_LED.read(_MMI_LED.toImageData().ToArray());
            }
            if (_MMI_LEDV2 != null) {
                img._MMI_LEDV2 = MMI_LEDV2.read(_MMI_LEDV2.toImageData().ToArray());
            }
            if (_MMI_LEDV3 != null) {
                img._MMI_LEDV3 = MMI_LEDV3.read(_MMI_LEDV3.toImageData().ToArray());
            }
            // The LED V3 extension is serialized and attached separately, after its parent has
            // been re-read.
            if (_MMI_LEDV3 != null && _MMI_LEDV3._MMI_LEDV3_extend != null) {
                img._MMI_LEDV3._MMI_LEDV3_extend = MMI_LEDV3_extend.read(_MMI_LEDV3._MMI_LEDV3_extend.toImageData().ToArray());
            }

            if (_IO_MUX_SETTING != null) {
                img._IO_MUX_SETTING = new IO_MUX_SETTING(_IO_MUX_SETTING.toImageData().ToArray(), this._IO_MUX_SETTING.ProjectID);
            }
            if(_vr_key_setting_s != null) {
                img._vr_key_setting_s = vr_key_setting_s.read(_vr_key_setting_s.toImageData().ToArray());
            }
            if(_DongleState != null) {
                img._DongleState = DongleState.read(_DongleState.toImageData().ToArray());
            }

            img._image_version_PRJ = this._image_version_PRJ;
            img._version = this._version;
            img._sub_version = this._sub_version;
            img._sub2_verion = _sub2_verion;
            return img;
        }

        /// <summary>
        /// Clears the id index and replaces _listCs with the struct list of the mapping found. When
        /// there is no code header (is267C true), the mapping is looked up by main and sub version;
        /// otherwise it is looked up from this whole image. If no mapping is found, an exception
        /// naming both versions is thrown. The new structs are emptied so read can fill them.
        /// </summary>
        private void changeReferenceFile(bool is267C) {
            _dicCs.Clear();
            if (is267C) {
                _mm = MMI_Mapping.getByCustData(_version, _sub_version);
            } else {
                _mm = MMI_Mapping.getByCustData(this);
            }
            if (_mm != null) {
                _listCs = _mm._listCustStruct;
            } else {
                throw new Exception("mapping not found\r\n"
                    + "CUST_SETTING_VERSION=" + _version.ToString() + ", CUST_SETTING_SUB_VERSION=" + _sub_version.ToString());
            }
            foreach (Cust_Struct cs in _listCs) {
                _dicCs[cs.cust_id] = cs;
                cs.clearData();
            }
        }

        /// <summary>
        /// Gives null when the id is not mapped or no item has that name. The name match is exact
        /// and case-sensitive, and the first match wins. Compare getItem, which throws instead.
        /// </summary>
        public Cust_Struct.Cust_Struct_item findItem(byte cust_id, String name) {
            if (!_dicCs.ContainsKey(cust_id)) {
                return null;
            }
            foreach (Cust_Struct.Cust_Struct_item item in _dicCs[cust_id].items) {
                if (item.name.Equals(name)) {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup as findItem, but gives the item's position inside its struct, or -1 when
        /// either the id or the name is missing.
        /// </summary>
        public int findItemIndex(byte cust_id, String name) {
            if (!_dicCs.ContainsKey(cust_id)) {
                return -1;
            }
            Cust_Struct cs = _dicCs[cust_id];
            for (int i = 0; i < cs.items.Count; i++) {
                if (cs.items[i].name.Equals(name)) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Starts with the header's version string. Without a code header, it adds "." and the byte
        /// value of cust_sub_ver from the BT main record. If converting that value fails, the
        /// failure is swallowed and the version ends at the header part.
        /// </summary>
        public String getVersion() {
            StringBuilder sb = new StringBuilder();
            if (_img_header_data_t != null) {
                sb.Append(_img_header_data_t.ToVersionString());
            }
            if (_img_header_data_t.code_header ==null) {
                Cust_Struct.Cust_Struct_item versionItem = _dicCs[Cust_Image.CUST_IDS_BT_MAIN_SETTING].getItem("cust_sub_ver");
                try {
                    if (versionItem != null) { 
                        sb.Append(".");
                        sb.Append(Utils.toByte(versionItem.getValueStr()));
                    }
                } catch (System.Exception) {
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds up the item count of every mapped struct. getDataCount gives the same number.
        /// </summary>
        public int getParamCount() {
            int count = 0;
            foreach (Cust_Struct cs in _listCs) {
                count += cs.items.Count;
            }
            return count;
        }

        /// <summary>
        /// Throwing form of findItem. The message names the missing id, and the name as well when
        /// only the name failed to match.
        /// </summary>
        public Cust_Struct.Cust_Struct_item getItem(byte cust_id, String name) {
            if (!_dicCs.ContainsKey(cust_id)) {
                throw new Exception("item_not_found, cust_id=" + cust_id.ToString());
            }
            foreach (Cust_Struct.Cust_Struct_item item in _dicCs[cust_id].items) {
                if (item.name.Equals(name)) {
                    return item;
                }
            }
            throw new Exception("item_not_found, cust_id=" + cust_id.ToString() + ", name=" + name);
        }

        /// <summary>
        /// Writes a UTF-8 name into a fixed 48-byte field of the raw image. The field is
        /// zero-padded: "Buds" fills 4 bytes and leaves 44 zeros. The caller's buf is changed in
        /// place. The CRC is then recomputed and the result padded to a multiple of 4 bytes, so the
        /// return value can be longer than buf.
        /// </summary>
        public static byte[] setDeviceName(byte[] buf, String device_name) {
            byte[] _device_name_buf = new byte[48];
            byte[] deviceNameBytes = Encoding.UTF8.GetBytes(device_name);
            if (deviceNameBytes.Length ==0) {
                throw new Exception("Device Name can not be empty.");
            }
            if (deviceNameBytes.Length > 48) {
                throw new Exception("Device Name can not exceed 48 bytes.");
            }

            for (int i = 0; i < deviceNameBytes.Length; i++) {
                _device_name_buf[i] = deviceNameBytes[i];
            }

            // getDeviceNameStart throws when no name record exists, before anything is written.
            int start = getDeviceNameStart(buf);
            for (int i = 0; i < _device_name_buf.Length; i++) {
                buf[start + i] = _device_name_buf[i];
            }
            uint _signature = BitConverter.ToUInt32(buf, 0);
            List<byte> listBuf = new List<byte>();
            listBuf.AddRange(buf);
            // A code image gets a new list from the code CRC routine. For a data image the CRC is
            // computed in place, and getImage then extracts the final image.
            if(ImageSignature.isCodeImage(_signature)) {
                listBuf = ImageStruct.computeCRC_IMG_CODE(listBuf, true);
            } else {
                ImageStruct.computeCRC_IMG_DATA(listBuf, true);
                listBuf = ImageStruct.getImage(listBuf);
            }
            Utils.fourBytesAlignment(listBuf);
            return listBuf.ToArray();
        }

        /// <summary>
        /// Skips the header, then walks the records to find the name field's offset in buf. In code
        /// images whose format version is CRC32, the name starts right after the 3-byte header of
        /// record 0x15. Otherwise it is 4 bytes into the body of record 0x0C. Throws when the
        /// records run out without a match.
        /// </summary>
        public static int getDeviceNameStart(byte[] buf) {
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf))) {
                img_header_data_t _img_header_data_t = img_header_data_t.read(br);
                bool isCodeImage = false;
                if(_img_header_data_t.code_header != null) {
                    isCodeImage = (_img_header_data_t.format_version == VersionCheckUtil.FORMAT_VERSION_CRC32);
                }
                while (true) {
                    byte id = br.ReadByte();
                    // The length is read before the 0xFF end marker is checked. getDeviceName
                    // checks the marker first.
                    ushort length = br.ReadUInt16();
                    if (((byte)id) == 0xFF) {
                        ConsoleX.WriteLine("read_end_abnormal");
                        break;
                    }
                    if(isCodeImage) {
                        if (id == 0x15) {
                            return (int)br.BaseStream.Position;
                        }
                    } else {
                        if (id == 0x0C) {
                            return ((int)br.BaseStream.Position) + 4;
                        }
                    }
                    br.ReadBytes(length);
                    if (br.BaseStream.Position == br.BaseStream.Length) {
                        ConsoleX.WriteLine("read_end_normal1");
                        break;
                    }
                }
            }
            throw new Exception("device_name_not_found");
        }

        /// <summary>
        /// Decodes the channel from the first byte of the TWS record. If bit 0 is clear the device
        /// is stereo; if it is set, bit 1 picks right or left. For example 0x03 gives Right, 0x01
        /// gives Left and 0x02 gives Stereo.
        /// </summary>
        public static string getDeviceLR(byte[] buf) {
            byte[] arrayTempData = getDataByID(CUST_IDS_TWS_SETTING, buf);
            if (arrayTempData.Length < 1) {
                throw new Exception("cust_id_not_found=" + CUST_IDS_TWS_SETTING);
            }
            if ((arrayTempData[0] & 0x1) != 1) {
                return DeviceStereo;
            }
            if ((arrayTempData[0] & 0x2) == 0x2) {
                return DeviceRight;
            } else {
                return DeviceLeft;
            }
        }

        /// <summary>
        /// Walks the records the same way as getDeviceNameStart and decodes the 48-byte name field
        /// as UTF-8. Throws when neither name record is found.
        /// </summary>
        public static string getDeviceName(byte[] buf) {
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf))) {
                img_header_data_t _img_header_data_t = img_header_data_t.read(br);
                bool isCodeImage = false;
                if (_img_header_data_t.code_header != null) {
                    isCodeImage = (_img_header_data_t.format_version == VersionCheckUtil.FORMAT_VERSION_CRC32);
                }
                while (true) {
                    byte id = br.ReadByte();
                    if (((byte)id) == 0xFF) {
                        ConsoleX.WriteLine("read_end_abnormal");
                        break;
                    }
                    ushort length = br.ReadUInt16();
                    if (isCodeImage) {
                        if (id == 0x15) {
                            return Utils.getUTF8(br.ReadBytes(48));
                        }
                    } else {
                        if (id == 0x0C) {
                            br.ReadBytes(4);
                            return Utils.getUTF8(br.ReadBytes(48));
                        }
                    }
                    br.ReadBytes(length);
                    if (br.BaseStream.Position == br.BaseStream.Length) {
                        ConsoleX.WriteLine("read_end_normal1");
                        break;
                    }
                }
            }
            throw new Exception("device_name_not_found");
        }

        /// <summary>
        /// Turns a voltage into a percentage from ten 16-bit thresholds in the raw data. Chips 279,
        /// 281 and 327 take 20 bytes at offset 44 of the battery record, which must be at least 64
        /// bytes. Other chips use the whole EXT1 record, which must be exactly 20 bytes. Any
        /// exception, including a missing record, is logged and gives -1.
        /// </summary>
        public static double getBatteryPercent(List<byte> listCustData, int battery_mv, uint chip_id) {
            try {
                byte[] battery = null;
                if (VersionCheckUtil.is279(chip_id) || VersionCheckUtil.is281(chip_id) || VersionCheckUtil.is327(chip_id)) {
                    byte[] battery_setting = Cust_Image.getDataByID(Cust_Image.CUST_IDS_BATTERY_SETTING, listCustData.ToArray());
                    if (battery_setting.Length < 64) {
                        return -1;
                    }
                    battery = new byte[20];
                    Array.Copy(battery_setting, 44, battery, 0, battery.Length);
                } else {
                    battery = Cust_Image.getDataByID(Cust_Image.CUST_IDS_EXT1_SETTING, listCustData.ToArray());
                }
                if (battery == null || battery.Length != 20) {
                    return -1;
                }
                List<ushort> list = new List<ushort>();
                for (int i = 0; i < 10; i++) {
                    list.Add(BitConverter.ToUInt16(battery, (i * 2)));
                }

                // Below the first threshold gives 0. Above the last gives -2, which is separate
                // from the -1 used for missing or bad data.
                if (battery_mv < list[0]) {
                    return 0;
                } else if (battery_mv > list[9]) {
                    return -2;
                }

                // Interpolates linearly inside the first bracket that holds the voltage, at 10
                // percent per step from 0. With list[2]=3700, list[3]=3800 and 3750 mV, the result
                // is 20+5=25. A voltage equal to list[9] comes out as 90.
                for (int i = 0; i < list.Count - 1; i++) {
                    ushort mv1 = list[i];
                    ushort mv2 = list[i + 1];
                    if (battery_mv >= mv1 && battery_mv <= mv2) {
                        double percent1 = (i) * 10;
                        double percent2 = (battery_mv - mv1) * 10.0 / (mv2 - mv1);
                        return Math.Round(percent1 + percent2);
                    }
                }
            } catch (Exception e) {
                LogBinMsg.getLog().writeError(e);
            }
            return -1;
        }

        /// <summary>
        /// Gives the body of the first record with the given id, skipping the header. The body can
        /// be empty. Throws when 0xFF or the end of the stream is reached first.
        /// </summary>
        public static byte[] getDataByID(byte cust_idx, byte[] listBuf) {
            using (BinaryReader br = new BinaryReader(new MemoryStream(listBuf))) {
                img_header_data_t _img_header_data_t = img_header_data_t.read(br);
                while (true) {
                    byte id = br.ReadByte();
                    if (((byte)id) == 0xFF) {
                        ConsoleX.WriteLine("read_end_abnormal");
                        break;
                    }
                    ushort length = br.ReadUInt16();
                    if (id == cust_idx) {
                        return br.ReadBytes(length);
                    } else {
                        br.ReadBytes(length);
                    }
                    if (br.BaseStream.Position == br.BaseStream.Length) {
                        ConsoleX.WriteLine("read_end_normal1");
                        break;
                    }
                }
            }
            throw new Exception("data_not_found, cust_id=" + cust_idx);
        }

        /// <summary>
        /// Instance form that reads thresholds from the parsed EXT1 struct, which must have exactly
        /// ten items. Projects 2, 3 and 4 always give -1. Outside the range the result is clamped
        /// to 0 or 100.
        /// </summary>
        public double getBatteryPercent(int battery_mv) {
            if (_image_version_PRJ == 2) {
                return -1;
            } else if(_image_version_PRJ == 3) {
                return -1;
            } else if(_image_version_PRJ == 4) {
                return -1;
            }
            if (!_dicCs.ContainsKey(Cust_Image.CUST_IDS_EXT1_SETTING)) {
                return -1;
            }
            Cust_Struct battery = _dicCs[Cust_Image.CUST_IDS_EXT1_SETTING];
            if (battery.items.Count != 10) {
                return -1;
            }

            if (battery_mv < battery.items[0].getValueU16()) {
                return 0;
            } else if (battery_mv > battery.items[9].getValueU16()) {
                return 100;
            }

            // Here the step starts at 10 rather than 0. With item[2]=3700, item[3]=3800 and 3750
            // mV, the result is 30+5=35.
            for (int i = 0; i < battery.items.Count - 1; i++) {
                ushort mv1 = battery.items[i].getValueU16();
                ushort mv2 = battery.items[i + 1].getValueU16();
                if (battery_mv >= mv1 && battery_mv <= mv2) {
                    double percent1 = (i + 1) * 10;
                    double percent2 = (battery_mv - mv1) * 10.0 / (mv2 - mv1);
                    return Math.Round(percent1 + percent2);
                }
            }
            return -1;
        }

        /// <summary>
        /// Projects 2 to 4 keep the name in record 21, and the others in BT main. Only value_str is
        /// set; unlike setValue, valueStr2value is not called here. Throws when the item is
        /// missing.
        /// </summary>
        public void setDeviceName(String name) {
            if (_image_version_PRJ == 2 || _image_version_PRJ == 3 || _image_version_PRJ == 4) {
                getItem(CUST_IDS_NAME_SETTING_279, "local_name").value_str = name;
                return;
            }
            getItem(CUST_IDS_BT_MAIN_SETTING, "local_name").value_str = name;
        }

        public String getDeviceName() {
            if (_image_version_PRJ == 2 || _image_version_PRJ == 3 || _image_version_PRJ == 4) {
                return getItem(CUST_IDS_NAME_SETTING_279, "local_name").getValueStr();
            }
            return getItem(CUST_IDS_BT_MAIN_SETTING, "local_name").getValueStr();
        }

        /// <summary>
        /// Reads headset_channel from the parsed TWS struct: "0" means left and "1" means right.
        /// Any other value throws, so unlike the static form this one never reports stereo.
        /// </summary>
        public String getDeviceLR() {
            Cust_Struct.Cust_Struct_item tws_setting = getItem(CUST_IDS_TWS_SETTING, "headset_channel");
            if (tws_setting.getValueStr().Equals("0")) {
                return DeviceLeft;
            } else if (tws_setting.getValueStr().Equals("1")) {
                return DeviceRight;
            }
            throw new Exception("unknowLR");
        }

        /// <summary>
        /// True only when a code header exists and its project byte is 2.
        /// </summary>
        public bool is279() {
            if (_img_header_data_t != null 
                && _img_header_data_t.code_header != null 
                && (_img_header_data_t.code_header._image_version_PRJ == 2)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when BT main is mapped and its ble_enable value is exactly the string "1". A
        /// missing item or a null value gives false.
        /// </summary>
        public bool isBLEEnable() {
            if(_dicCs.ContainsKey(Cust_Image.CUST_IDS_BT_MAIN_SETTING)) {
                Cust_Struct.Cust_Struct_item item = _dicCs[Cust_Image.CUST_IDS_BT_MAIN_SETTING].getItem("ble_enable");
                if(item == null) {
                    return false;
                }
                String bleState = item.getValueStr();
                if(bleState != null) {
                    return bleState.Equals("1");
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the record body. Ids of every typed section that is present are added to the read
        /// ids, with duplicates skipped. The list is sorted ascending and each id is written as id,
        /// 16-bit length and body.
        /// </summary>
        private void getImageBodyData(List<byte> listBuf) {
            List<byte> listId = new List<byte>();
            listId.AddRange(this._listCustId);
            if (_MMI_LED != null && !listId.Contains(CUST_IDS_LED_SETTING)) {
                listId.Add(CUST_IDS_LED_SETTING);
            }
            if(_button_setting != null && !listId.Contains(CUST_IDS_BUTTON_SETTING)) {
                listId.Add(CUST_IDS_BUTTON_SETTING);
            }
            if(_button_setting2 != null && !listId.Contains(CUST_IDS_BUTTON2_SETTING)) {
                listId.Add(CUST_IDS_BUTTON2_SETTING);
            }
            if (_MMI_LEDV2 != null && !listId.Contains(CUST_IDS_LED_V2_SETTING)) {
                listId.Add(CUST_IDS_LED_V2_SETTING);
            }
            if (_MMI_LEDV3 != null && !listId.Contains(CUST_IDS_LED_V3_SETTING)) {
                listId.Add(CUST_IDS_LED_V3_SETTING);
            }
            if (_MMI_LEDV3 != null && _MMI_LEDV3._MMI_LEDV3_extend != null
                && !listId.Contains(CUST_IDS_LED_EXTERN_SETTING)) {
                listId.Add(CUST_IDS_LED_EXTERN_SETTING);
            }
            if (_IO_MUX_SETTING != null && !listId.Contains(CUST_IDS_IO_MUX_SETTING)) {
                listId.Add(CUST_IDS_IO_MUX_SETTING);
            }
            // The voice-key record is added only when it holds at least one event. If its id was
            // already read, it is written whatever the count.
            if (_vr_key_setting_s != null && _vr_key_setting_s.vr_key_event_number > 0 && !listId.Contains(CUST_IDS_KWS_279)) {
                listId.Add(CUST_IDS_KWS_279);
            }
            if (_DongleState != null && !listId.Contains(CUST_IDS_AUDIO_DONGLE_SCAN_TABLE)) {
                listId.Add(CUST_IDS_AUDIO_DONGLE_SCAN_TABLE);
            }

            // The order of the branches decides where a shared id's bytes come from. Typed
            // sections win over mapped structs, and mapped structs win over unknown data. For id
            // 36, a present LED V2 section hides a mapped struct with the same id.
            listId.Sort();
            foreach (byte id in listId) {
                if (id == CUST_IDS_LED_SETTING && _MMI_LED != null) {
                    byte[] data = _MMI_LED.toImageData().ToArray();
                    ushort length = (ushort)data.Length;
                    listBuf.Add(CUST_IDS_LED_SETTING);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                } else if (id == CUST_IDS_BUTTON_SETTING && _button_setting != null) {
                    byte[] data = _button_setting.toImageData().ToArray();
                    ushort length = (ushort)data.Length;
                    listBuf.Add(CUST_IDS_BUTTON_SETTING);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                } else if(id == CUST_IDS_BUTTON2_SETTING && _button_setting2 != null) {
                    byte[] data = _button_setting2.toImageData().ToArray();
                    ushort length = (ushort)data.Length;
                    listBuf.Add(CUST_IDS_BUTTON2_SETTING);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                } else if (id == CUST_IDS_LED_V2_SETTING && _MMI_LEDV2 != null) {
                    byte[] data = _MMI_LEDV2.toImageData().ToArray();
                    ushort length = (ushort)data.Length;
                    listBuf.Add(CUST_IDS_LED_V2_SETTING);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                } else if (id == CUST_IDS_LED_V3_SETTING && _MMI_LEDV3 != null) {
                    byte[] data = _MMI_LEDV3.toImageData().ToArray();
                    ushort length = (ushort)data.Length;
                    listBuf.Add(CUST_IDS_LED_V3_SETTING);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                } else if(id == CUST_IDS_LED_EXTERN_SETTING
                    && _MMI_LEDV3 != null && _MMI_LEDV3._MMI_LEDV3_extend != null) {
                            byte[] data = _MMI_LEDV3._MMI_LEDV3_extend.toImageData().ToArray();
                            ushort length = (ushort)data.Length;
                            listBuf.Add(CUST_IDS_LED_EXTERN_SETTING);
                            listBuf.AddRange(BitConverter.GetBytes(length));
                            listBuf.AddRange(data);
                } else if(id == CUST_IDS_IO_MUX_SETTING) {
                    if(this._IO_MUX_SETTING != null) {
                        byte[] data = _IO_MUX_SETTING.toImageData().ToArray();
                        ushort length = (ushort)data.Length;
                        listBuf.Add(CUST_IDS_IO_MUX_SETTING);
                        listBuf.AddRange(BitConverter.GetBytes(length));
                        listBuf.AddRange(data);
                    }
                } else if(id == CUST_IDS_KWS_279) {
                    if (this._vr_key_setting_s != null) {
                            byte[] data = _vr_key_setting_s.toImageData().ToArray();
                            ushort length = (ushort)data.Length;
                            listBuf.Add(CUST_IDS_KWS_279);
                            listBuf.AddRange(BitConverter.GetBytes(length));
                            listBuf.AddRange(data);
                    }
                } else if (id == CUST_IDS_AUDIO_DONGLE_SCAN_TABLE) {
                    if (this._DongleState != null) {
                        byte[] data = _DongleState.toImageData().ToArray();
                        ushort length = (ushort)data.Length;
                        listBuf.Add(CUST_IDS_AUDIO_DONGLE_SCAN_TABLE);
                        listBuf.AddRange(BitConverter.GetBytes(length));
                        listBuf.AddRange(data);
                    }
                } else if (_dicCs.ContainsKey(id)) {
                    Cust_Struct cs = _dicCs[id];
                    byte[] data = cs.toImageData();
                    ushort length = (ushort)data.Length;
                    listBuf.Add(cs.cust_id);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                }else if (_dicUnknowData.ContainsKey(id)) {
                    byte[] data = _dicUnknowData[id];
                    ushort length = (ushort)data.Length;
                    listBuf.Add(id);
                    listBuf.AddRange(BitConverter.GetBytes(length));
                    listBuf.AddRange(data);
                } else {
                    if (id == CUST_IDS_LED_EXTERN_SETTING
                        || id == CUST_IDS_BUTTON2_SETTING) {
                        continue;
                    }
                    throw new Exception("[error] data not exist, cust_id=" + id);
                }
            }
        }

        /// <summary>
        /// Puts a code header into the header, building a default one with the customer-data
        /// signature when none exists. Does nothing when there is no header. image_version must
        /// have 6 bytes, mapped in order to PRJ, MAIN, SUB, HWAIF, CT_DATA and RESOURCE:
        /// {3,1,2,0,0,0} gives project 3, version 1.2. is_crc32 switches the format version to the
        /// CRC32 one.
        /// </summary>
        public void changeCodeHeaderFormat(uint customer_version, byte[]image_version = null, bool is_crc32 =false) {
            if (_img_header_data_t != null) {
                fs_code_image_header_t ch = null;
                if (_img_header_data_t.code_header != null) {
                    ch = _img_header_data_t.code_header;
                } else {
                    ch = fs_code_image_header_t.toDefault("IMGDATA");
                    ch._image_signature = BitConverter.ToUInt16(ImageSignature.CUST_DATA, 0);
                    
                }
                if (image_version != null) {
                    if (image_version.Length != 6) {
                        throw new Exception("image_version_length_should_be_6=" +Utils.toVersionText(image_version));
                    }
                    ch._image_version_PRJ = image_version[0];
                    ch._image_version_MAIN = image_version[1];
                    ch._image_version_SUB = image_version[2];
                    ch._image_version_HWAIF = image_version[3];
                    ch._image_version_CT_DATA = image_version[4];
                    ch._image_version_RESOURCE = image_version[5];
                }
                if (is_crc32) {
                    ch._version = VersionCheckUtil.FORMAT_VERSION_CRC32;
                }
                // Existing optional data is parsed first, so entry 7, which holds the 4-byte
                // customer version, is added alongside the other entries. It is then written back
                // against the header's image offset.
                OptionalInformation optional_information = new OptionalInformation();
                if(ch._optional_data != null && ch._optional_data.Length > 0) {
                    optional_information = new OptionalInformation(ch._optional_data, false);
                }
                optional_information.addData(7, BitConverter.GetBytes(customer_version));
                ch._optional_data = optional_information.toBytes((int)ch._image_offset);
                _img_header_data_t.code_header = ch;
            }
        }

        /// <summary>
        /// Needs a header from loading or construction. The body is built first and then packed
        /// behind the header.
        /// </summary>
        public List<byte> toImageData() {
            if (_img_header_data_t == null) {
                throw new Exception("No data");
            }
            List<byte> listBuf = new List<byte>();
            getImageBodyData(listBuf);
            return PackImageData.packHeaderBody(_img_header_data_t, listBuf);
        }

        /// <summary>
        /// Left writes channel 0 with mixing 1, and right writes channel 1 with mixing 2. Only
        /// project 1 also sets the scan and page retry counts, 4/3 for left and 5/5 for right. Any
        /// missing item throws through setValue.
        /// </summary>
        public void changeToLR(bool isLeft) {
            if (isLeft) {
                setValue(Cust_Image.CUST_IDS_TWS_SETTING, "headset_channel",
                        "0");
                setValue(Cust_Image.CUST_IDS_TWS_SETTING, "ptp_channel_mixing",
                        "1");
                if (_image_version_PRJ == 1) {
                    setValue(Cust_Image.CUST_IDS_TWS_SETTING,
                            "ptp_scan_retry_times", "4");
                    setValue(Cust_Image.CUST_IDS_TWS_SETTING,
                            "ptp_page_retry_times", "3");
                }
            } else {
                setValue(Cust_Image.CUST_IDS_TWS_SETTING, "headset_channel",
                        "1");
                setValue(Cust_Image.CUST_IDS_TWS_SETTING, "ptp_channel_mixing",
                        "2");
                if (_image_version_PRJ == 1) {
                    setValue(Cust_Image.CUST_IDS_TWS_SETTING,
                            "ptp_scan_retry_times", "5");
                    setValue(Cust_Image.CUST_IDS_TWS_SETTING,
                            "ptp_page_retry_times", "5");
                }
            }
        }

        /// <summary>
        /// Sets the string and converts it to the stored value. Both a missing item and a failed
        /// conversion are logged and rethrown.
        /// </summary>
        public void setValue(byte cust_id, string name, string value) {
            try {
                Cust_Struct.Cust_Struct_item item = getItem(cust_id, name);
                item.value_str = value;
                item.valueStr2value();
            } catch(Exception e) {
                LogBinMsg.getLog().writeError(e);
                throw e;
            }
        }

        public List<Cust_Struct> getCustStruct() {
            return _listCs;
        }

        /// <summary>
        /// Lists the items that hold no value, each formatted as name_id, for example
        /// "local_name_12".
        /// </summary>
        public List<String> toListNameID_NoData() {
            List<String> listNameID = new List<string>();
            foreach (Cust_Struct cs in _listCs) {
                foreach (Cust_Struct.Cust_Struct_item item in cs.items) {
                    if (item.isNull()) {
                        listNameID.Add(item.name + "_" + cs.cust_id);
                    }
                }
            }
            return listNameID;
        }

        /// <summary>
        /// Empties every struct and drops all read ids, unknown data, the header and the typed
        /// sections. The version fields and _dicCs stay as they are; loadImage resets them next.
        /// </summary>
        private void clearData() {
            foreach (Cust_Struct cs in _listCs) {
                cs.clearData();
            }
            _listCustId.Clear();
            _dicUnknowData.Clear();
            _img_header_data_t = null;
            _button_setting = null;
            _button_setting2 = null;
            _IO_MUX_SETTING = null;
            _vr_key_setting_s = null;
            _DongleState = null;
            _MMI_LED = null;
            _MMI_LEDV2 = null;
            _MMI_LEDV3 = null;
        }

        public void loadImage(List<byte> listBuf) {
            loadImage(listBuf.ToArray());
        }

        /// <summary>
        /// The order matters. The header must be assigned before getSubVersion, which reads its
        /// image_length. The versions must be known before changeReferenceFile picks a mapping.
        /// read then parses the data again from the start, header included, against the new
        /// structs.
        /// </summary>
        public void loadImage(byte[] data) {
            clearData();
            using (MemoryStream ms = new MemoryStream(data)) {
                _img_header_data_t = img_header_data_t.read(new BinaryReader(ms));
            }
            if(_img_header_data_t.code_header != null) {
                _image_version_PRJ = _img_header_data_t.code_header._image_version_PRJ;
                _version = _img_header_data_t.code_header._image_version_MAIN;
                // Project 1, and images without a code header, take the sub-version from the BT
                // main body instead of the header.
                if (_image_version_PRJ == 1) {
                    _sub_version = getSubVersion(data);
                } else {
                    _sub_version = _img_header_data_t.code_header._image_version_SUB;
                    _sub2_verion = _img_header_data_t.code_header._image_version_HWAIF;
                }
            } else {
                _image_version_PRJ = 1;
                _version = _img_header_data_t._image_version[1];
                _sub_version = getSubVersion(data);

            }
            ConsoleX.WriteLine("changeReferenceFile,_image_version_PRJ=" + _image_version_PRJ);
            ConsoleX.WriteLine("changeReferenceFile,CUST_SETTING_VERSION=" + _version);
            ConsoleX.WriteLine("changeReferenceFile,CUST_SETTING_SUB_VERSION=" + _sub_version);
            ConsoleX.WriteLine("changeReferenceFile,CUST_SETTING_SUB2_VERSION=" + _sub2_verion);
            changeReferenceFile(_img_header_data_t.code_header == null);
            using (MemoryStream ms = new MemoryStream(data)) {
                BinaryReader br = new BinaryReader(ms);
                read(br);
            }
        }

        /// <summary>
        /// Finds the BT main record and gives the byte at offset 59 of its body, provided the body
        /// is long enough. The search stops at 0xFF, at the end of the stream, or at
        /// image_length+16 bytes. It uses the _img_header_data_t field, not the header it parses
        /// here.
        /// </summary>
        private byte getSubVersion(byte[] data) {
            int offset_of_sub_ver = 59;
            using (MemoryStream ms = new MemoryStream(data)) {
                BinaryReader br = new BinaryReader(ms);
                img_header_data_t.read(br);
                while (true) {
                    byte id = br.ReadByte();
                    ushort length = br.ReadUInt16();
                    if (((byte)id) == 0xFF) {
                        break;
                    }
                    byte[] body = br.ReadBytes(length);

                    if (id == CUST_IDS_BT_MAIN_SETTING && offset_of_sub_ver < body.Length) {
                        byte sub_ver = body[offset_of_sub_ver];
                        Console.WriteLine("find_sub_ver=" + sub_ver);
                        return sub_ver;
                    }

                    if (br.BaseStream.Position == br.BaseStream.Length) {
                        break;
                    }
                    if (br.BaseStream.Position == (_img_header_data_t.image_length + 16)) {
                        break;
                    }
                    
                }
            }
            //this may fail in old custdata, so return sub sub_ver = 8
            return 8;
        }

        /// <summary>
        /// Parses the header, checks it as the default cust image and takes the versions from the
        /// code header. It then reads records until 0xFF, the end of the data, or fewer than 4
        /// trailing bytes, which are read as padding. The dongle scan table is checked before the
        /// mapped structs, so that id never reaches a struct.
        /// </summary>
        private void read(BinaryReader br) {
            _img_header_data_t = img_header_data_t.read(br);
            this._img_header_data_t.checkImageHeader(FileSystemTable.ImageName.CUST_DEFAULT);
            if (_img_header_data_t.code_header != null) {
                _image_version_PRJ = _img_header_data_t.code_header._image_version_PRJ;
                _version = _img_header_data_t.code_header._image_version_MAIN;
                _sub_version = _img_header_data_t.code_header._image_version_SUB;
                _sub2_verion = _img_header_data_t.code_header._image_version_HWAIF;
            }
            // The project id comes from the version string at this point, before any record is
            // parsed. Only the IO mux parser uses it.
            byte project_id = VersionCheckUtil.toProjectId(getVersion());
            MMI_LEDV3_extend ledExtend = null;
            while (true) {
                byte id = br.ReadByte();
                if (((byte)id) == 0xFF) {
                    ConsoleX.WriteLine("read_end_id=0xFF");
                    break;
                }
                try {
                    ushort length = br.ReadUInt16();
                    byte[] body = br.ReadBytes(length);

                    // Every id read is recorded, including unknown ones, so getImageBodyData
                    // writes each of them back.
                    _listCustId.Add(id);
                    if (id == CUST_IDS_AUDIO_DONGLE_SCAN_TABLE) {
                        _DongleState = DongleState.read(body);
                    }else if (_dicCs.ContainsKey(id)) {
                        _dicCs[id].parse(body);
                    } else {
                        if (id == CUST_IDS_LED_V3_SETTING) {
                            _MMI_LEDV3 = MMI_LEDV3.read(body);
                        } else if(id == CUST_IDS_LED_EXTERN_SETTING) { 
                            // The extension is held until the loop ends and attached only if an
                            // LED V3 record was also read, whatever order the two records come in.
                            ledExtend = MMI_LEDV3_extend.read(body);
                        } else if (id == CUST_IDS_BUTTON_SETTING) {
                            _button_setting = button_setting_s.read(body);
                        } else if (id == CUST_IDS_BUTTON2_SETTING) {
                            _button_setting2 = button_setting_s.read(body);
                        } else if (id == CUST_IDS_LED_SETTING) {
                            _MMI_LED = MMI_LED.read(body);
                        } else if (id == CUST_IDS_LED_V2_SETTING) {
                            _MMI_LEDV2 = MMI_LEDV2.read(body);
                        } else if (id == CUST_IDS_IO_MUX_SETTING) {
                            this._IO_MUX_SETTING = IO_MUX_SETTING.read(body, project_id);
                        } else if(id == CUST_IDS_KWS_279) {
                            this._vr_key_setting_s = vr_key_setting_s.read(body);
                        } else {
                            _dicUnknowData[id] = body;
                        }
                    }
                    long remain_length = br.BaseStream.Length - br.BaseStream.Position;
                    if(remain_length == 0) {
                        ConsoleX.WriteLine("read_end_normal");
                        break;
                    }
                    if(remain_length < 4) {
                        ConsoleX.WriteLine("read_end_padding=" + BitConverter.ToString(br.ReadBytes((int)remain_length)));
                        break;
                    }
                } catch(Exception e) {
                    LogBinMsg.getLog().writeError(e);
                    throw e;
                }

            }
            if(_MMI_LEDV3 != null && ledExtend != null) {
                _MMI_LEDV3._MMI_LEDV3_extend = ledExtend;
            }
        }

        public int getDataCount() {
            return getParamCount();
        }

        /// <summary>
        /// Lists the string-typed items as "id,name", for example "12,local_name".
        /// </summary>
        public List<string> getStrIdNameList() {
            List<string> listStrIdName = new List<string>();
            foreach(Cust_Struct cs in _listCs) {
                foreach(Cust_Struct.Cust_Struct_item item in cs.items) {
                    if(item.type == Cust_Struct.Cust_Struct_item_type.STR) {
                        listStrIdName.Add(cs.cust_id.ToString() + "," + item.name);
                    }
                }
            }
            return listStrIdName;
        }

    }
}
