/*
 * Keeps optional image data as ordered ID, length, value entries: a list fixes the write order, a
 * dictionary holds each ID's bytes, and addData keeps the two in step. fetch_optional_data parses
 * a block into entries plus a readable summary, and toBytes writes them back zero-padded to a
 * multiple of 16 bytes. The static changeVersion path takes an image file and edits the last image
 * header's version bytes, or its customer version or key entries. It then rebuilds the header,
 * payload and CRC, and carries any earlier cascaded images over unchanged in front.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using WeldaRex.enum_struct;
using WeldaRex.enum_struct.ap;
using WeldaRex.ota_rd;

namespace WeldaRex {
    public class OptionalInformation {
        /// <summary>
        /// IDs 1 to 9 are read as version and build text; fetch_optional_data gives each a labelled
        /// line in display_text, except ID 1, whose text goes in unlabelled.
        /// </summary>
        public const byte ID_01_commit_tag_type = 1;
        public const byte ID_02_commit_date_type = 2;
        public const byte ID_03_commit_short_type = 3;
        public const byte ID_04_commit_version_type = 4;
        public const byte ID_05_sdk_name_type = 5;
        public const byte ID_06_sdk_version_type = 6;
        public const byte ID_07_customer_version_type = 7;
        public const byte ID_08_sdk_commit_date = 8;
        public const byte ID_09_sdk_commit_short = 9;


        /// <summary>
        /// Each key is stored split over two consecutive IDs; getAuthKeyId maps a ChangeType to its
        /// pair, and getAuthKey joins the halves in key1, key2 order.
        /// </summary>
        public const byte ID_32_DSP_PARAM_auth_key1 = 32;
        public const byte ID_33_DSP_PARAM_auth_key2 = 33;
        public const byte ID_34_AUDIO_DATA_auth_key1 = 34;
        public const byte ID_35_AUDIO_DATA_auth_key2 = 35;
        public const byte ID_36_DSP_CODE_auth_key1 = 36;
        public const byte ID_37_DSP_CODE_auth_key2 = 37;
        public const byte ID_38_MCU_CODE_auth_key1 = 38;
        public const byte ID_39_MCU_CODE_auth_key2 = 39;

        public const byte ID_160_ap_func_capability = 160;

        /// <summary>
        /// These IDs are used by addEQ, removeEQ and getEQ, which store the bytes of an
        /// audio_tuning.DSP_EQ_info under the chosen ID.
        /// </summary>
        public const byte ID_192_USER_DEF_EQ = 192;
        public const byte ID_193_HT_EQ = 193;
        public const byte ID_194_VOICE_SPK_EQ = 194;
        public const byte ID_195_VOICE_MIC_EQ = 195;
        public const byte ID_196_VOICE_8K_SPK_EQ = 196;
        public const byte ID_197_VOICE_8K_MIC_EQ = 197;
        public const byte ID_198_AUDIO_48K_EQ = 198;
        public const byte ID_199_AUDIO_SR1_EQ = 199;
        public const byte ID_200_AUDIO_SR2_EQ = 200;
        public const byte ID_201_TUNING_TOOL = 201;
        public const byte ID_202_EQ_AUDIO_0 = 202;
        public const byte ID_203_EQ_AUDIO_1 = 203;
        public const byte ID_204_EQ_AUDIO_2 = 204;
        public const byte ID_205_AUDIO_88K_EQ = 205;
        public const byte ID_206_EQ_AUDIO_3 = 206;
        public const byte ID_207_VOICE_MIC2_EQ = 207;
        public const byte ID_208_VOICE_8K_MIC2_EQ = 208;
        public const byte ID_209_EQ_OFFSET_281 = 209;

        // Hydra_Link Ver.2 option
        public const byte ID_210_EQ_AUDIO_4 = 210;
        public const byte ID_211_EQ_AUDIO_5 = 211;
        public const byte ID_212_EQ_AUDIO_88K_0 = 212;
        public const byte ID_213_EQ_AUDIO_88K_1 = 213;
        public const byte ID_214_EQ_AUDIO_88K_2 = 214;
        public const byte ID_215_EQ_AUDIO_88K_3 = 215;
        public const byte ID_216_EQ_AUDIO_88K_4 = 216;
        public const byte ID_217_EQ_AUDIO_88K_5 = 217;
        public const byte ID_218_AUDIO_SR1_88K = 218;
        public const byte ID_219_AUDIO_SR2_88K = 219;
        public const byte ID_220_EQ_AUDIO_EX_0 = 220;
        public const byte ID_221_EQ_AUDIO_EX_1 = 221;
        public const byte ID_222_EQ_AUDIO_EX_2 = 222;
        public const byte ID_223_EQ_AUDIO_EX_3 = 223;
        public const byte ID_224_EQ_AUDIO_EX_4 = 224;
        public const byte ID_225_EQ_AUDIO_EX_5 = 225;
        public const byte ID_226_EQ_AUDIO_POST_44K = 226;
        public const byte ID_227_EQ_VOICE_32K_EQ = 227;


        /// <summary>
        /// Write order of the IDs: an ID is appended the first time it gets data and dropped when
        /// its data is cleared, so re-setting an ID keeps its place.
        /// </summary>
        List<byte> _listIdSeq = new List<byte>();
        /// <summary>
        /// Every ID in _listIdSeq has an entry here, and every entry here has its ID in _listIdSeq;
        /// toBytes relies on this when it indexes the dictionary.
        /// </summary>
        Dictionary<byte, byte[]> _dicData = new Dictionary<byte, byte[]>();
        //静态函数
        static bool isAuthKey(ChangeType ct) {
            // Only the four auth_key_* types count; changeVersion uses this to unpack the key
            // argument and to choose the key update.
            if (ct == ChangeType.auth_key_DSP_PARAM || ct == ChangeType.auth_key_AUDIO_DATA || ct == ChangeType.auth_key_DSP_CODE || ct == ChangeType.auth_key_MCU_CODE) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps each key type to its ID pair, e.g. auth_key_DSP_CODE gives 36 and 37; any other
        /// type throws not_support.
        /// </summary>
        static void getAuthKeyId(ChangeType ct, out byte key1, out byte key2) {
            if (ct == ChangeType.auth_key_DSP_PARAM) {
                key1 = ID_32_DSP_PARAM_auth_key1;
                key2 = ID_33_DSP_PARAM_auth_key2;
                return;
            }
            if (ct == ChangeType.auth_key_AUDIO_DATA) {
                key1 = ID_34_AUDIO_DATA_auth_key1;
                key2 = ID_35_AUDIO_DATA_auth_key2;
                return;
            }
            if (ct == ChangeType.auth_key_DSP_CODE) {
                key1 = ID_36_DSP_CODE_auth_key1;
                key2 = ID_37_DSP_CODE_auth_key2;
                return;
            }
            if (ct == ChangeType.auth_key_MCU_CODE) {
                key1 = ID_38_MCU_CODE_auth_key1;
                key2 = ID_39_MCU_CODE_auth_key2;
                return;
            }
            throw new Exception("not_support=" + ct.ToString());
        }
        /// <summary>
        /// Rebuilds the key that changeVersion split, as the key1 bytes followed by the key2 bytes.
        /// If either half is missing, the result is null rather than a partial key.
        /// </summary>
        public byte[] getAuthKey(ChangeType ct) {
            byte key1, key2;
            getAuthKeyId(ct, out key1, out key2);
            byte[] k1 = this.getData(key1);
            byte[] k2 = this.getData(key2);
            if (k1 == null || k2 == null) {
                return null;
            }
            List<byte> listTmp = new List<byte>();
            if (k1 != null) {
                listTmp.AddRange(k1);
            }
            if (k2 != null) {
                listTmp.AddRange(k2);
            }
            return listTmp.ToArray();
        }
        /// <summary>
        /// Stores four bytes in BitConverter order, which is low byte first on little-endian
        /// machines: 0x01020304 becomes 04 03 02 01, and fetch_optional_data reverses that back for
        /// display.
        /// </summary>
        public void setCustomerVersion(UInt32 data) {
            if (!this._listIdSeq.Contains(ID_07_customer_version_type)) {
                this._listIdSeq.Add(ID_07_customer_version_type);
            }
            this._dicData[ID_07_customer_version_type] = BitConverter.GetBytes(data);
        }
        /// <summary>
        /// An absent entry returns 0, the same as a stored zero; a stored entry shorter than four
        /// bytes makes BitConverter throw.
        /// </summary>
        public UInt32 getCustomerVersion() {
            if (this._dicData.ContainsKey(ID_07_customer_version_type)) {
                return BitConverter.ToUInt32(this._dicData[ID_07_customer_version_type], 0);
            }
            return 0;
        }

        //E V2 add option209: support EQOFFSET_281, 280 input, 281offset output
        public void setEQOffset281(UInt32 offset) {
            if (!this._listIdSeq.Contains(ID_209_EQ_OFFSET_281)) {
                this._listIdSeq.Add(ID_209_EQ_OFFSET_281);
            }
            this._dicData[ID_209_EQ_OFFSET_281] = BitConverter.GetBytes(offset);
        }
        public UInt32 getEQOffset281() {
            if (this._dicData.ContainsKey(ID_209_EQ_OFFSET_281)) {
                return BitConverter.ToUInt32(this._dicData[ID_209_EQ_OFFSET_281], 0);
            }
            return 0;
        }
        //动态函数
        public string display_text = "";
        public OptionalInformation() {
        }
        /// <summary>
        /// Parses buf at once; an empty array gives an empty instance, and is_show_all affects only
        /// display_text, not which entries are stored.
        /// </summary>
        public OptionalInformation(byte[] buf, bool is_show_all = false) {
            using (MemoryStream ms = new MemoryStream(buf)) {
                this.fetch_optional_data(ms, is_show_all);
            }
        }
        /// <summary>
        /// Reads ID, length and value triples until the stream ends and stores each non-empty value
        /// through addData. A repeated ID therefore keeps its first position but its last value,
        /// and a zero-length entry is not stored. The zeros that toBytes appends read back as ID 0,
        /// length 0 pairs and are skipped.
        /// </summary>
        public void fetch_optional_data(MemoryStream ms, bool is_show_all) {
            BinaryReader br = new BinaryReader(ms);
            LogBinMsg log = LogBinMsg.getLog();
            // Two buffers fix the output order: sb_cq holds ID 1 text and unlabelled ID=value
            // lines, sb2_desc holds the labelled lines, and sb_cq always comes first whatever the
            // order of the entries.
            StringBuilder sb_cq = new StringBuilder();
            StringBuilder sb2_desc = new StringBuilder();
            while (br.BaseStream.Position < br.BaseStream.Length) {
                byte optional_ID = br.ReadByte();
                // A 0 ID with no byte after it is a lone trailing padding byte and ends the parse;
                // any other 0 ID still reads its length byte.
                if (optional_ID == 0) {
                    if (br.BaseStream.Position >= br.BaseStream.Length) {
                        break;
                    }
                }
                byte optional_length = br.ReadByte();
                if (optional_length != 0) {
                    byte[] data = br.ReadBytes(optional_length);
                    this.addData(optional_ID, data);
                    string _tmp_str = Utils.getUTF8(data).Trim();
                    if (optional_ID == (byte)ID_01_commit_tag_type) {
                        sb_cq.Append("").Append(_tmp_str).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_02_commit_date_type) {
                        sb2_desc.Append("commit_date=").Append(_tmp_str).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_03_commit_short_type) {
                        sb2_desc.Append("commit_hash=").Append(_tmp_str).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_04_commit_version_type) {
                        // Little-End for Major.Minor.Revision.Built
                        data = Utils.getReverseCopy(data);
                        // The reversed bytes print as hex without dashes, e.g. stored 04 03 02 01
                        // prints commit_version=01020304; addData was given the array before this
                        // reassignment.
                        sb2_desc.Append("commit_version=").Append(BitConverter.ToString(data).Replace("-", "")).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_05_sdk_name_type) {
                        sb2_desc.Append("sdk_name=").Append(_tmp_str).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_06_sdk_version_type) {
                        sb2_desc.Append("sdk_version=").Append(_tmp_str).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_07_customer_version_type) {
                        // Little-End for Major.Minor.Revision.Built
                        data = Utils.getReverseCopy(data);
                        // A zero version prints nothing; this read needs at least four bytes, or
                        // BitConverter throws.
                        if (BitConverter.ToUInt32(data, 0) != 0) {
                            sb2_desc.Append("customer_version=").Append(Utils.toVersionText(data)).Append(Environment.NewLine);
                        }
                    } else if (optional_ID == (byte)ID_08_sdk_commit_date) {
                        sb2_desc.Append("sdk_commit_date=").Append(_tmp_str).Append(Environment.NewLine);
                    } else if (optional_ID == (byte)ID_09_sdk_commit_short) {
                        sb2_desc.Append("sdk_commit_short=").Append(_tmp_str).Append(Environment.NewLine);
                    }
                    else if (optional_ID >= (byte)ID_160_ap_func_capability ||
                        (optional_ID >= OptionalInformation.ID_32_DSP_PARAM_auth_key1 && optional_ID <= OptionalInformation.ID_39_MCU_CODE_auth_key2)) {
                        // IDs 32 to 39 and 160 upward appear only as hex, and only when
                        // is_show_all is set; other unlisted IDs, such as 10 to 31, print as
                        // ID=text.
                        if (is_show_all) {
                            sb_cq.Append(optional_ID).Append("=").Append(BitConverter.ToString(data)).Append(Environment.NewLine);
                        }
                    } else {
                        sb_cq.Append(optional_ID).Append("=").Append(_tmp_str).Append(Environment.NewLine);
                    }
                }
            }
            this.display_text = sb_cq.ToString() + sb2_desc.ToString();
        }
        /// <summary>
        /// Deletes the ID from both the order and the data; an absent ID changes nothing.
        /// </summary>
        public void removeEQ(byte id) {
            this.addData(id, null);
        }
        /// <summary>
        /// An empty dei.toBytes() result removes the ID, by addData's rule.
        /// </summary>
        public void addEQ(byte id, audio_tuning.DSP_EQ_info dei) {
            this.addData(id, dei.toBytes());
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public audio_tuning.DSP_EQ_info getEQ(byte id) {
            if (!this._dicData.ContainsKey(id)) {
                return null;
            }
            return new audio_tuning.DSP_EQ_info(this._dicData[id]);
        }
        public byte[] getData(byte id) {
            if (this._dicData.ContainsKey(id)) {
                return this._dicData[id];
            }
            return null;
        }
        /// <summary>
        /// Null or empty data deletes the ID from both collections, which is how removeEQ and an
        /// empty key in changeVersion clear entries. Otherwise a new ID is appended to the order,
        /// an existing one keeps its place, and the array is stored by reference.
        /// </summary>
        public void addData(byte id, byte[] data) {
            if (data == null || data.Length == 0) {//删除数据
                if (this._dicData.ContainsKey(id)) {
                    this._dicData.Remove(id);
                }
                if (this._listIdSeq.Contains(id)) {
                    this._listIdSeq.Remove(id);
                }
                return;
            }
            if (!this._listIdSeq.Contains(id)) {
                this._listIdSeq.Add(id);
            }
            this._dicData[id] = data;
        }
        /// <summary>
        /// Writes each entry as ID, one-byte length and value, in _listIdSeq order; the customer
        /// version move below persists in _listIdSeq. The result length does not depend on
        /// total_len: it is the entry bytes rounded up to a multiple of 16, with zeros after the
        /// entries.
        /// </summary>
        public byte[] toBytes(int total_len = 16, bool is_allow_exceed_128 = false) {
            //601专用，将cv内容放到outh前面
            if (this._listIdSeq.Contains(ID_07_customer_version_type)) {
                this._listIdSeq.Remove(ID_07_customer_version_type);
                this._listIdSeq.Insert(0, ID_07_customer_version_type);
            }

            List<byte> listTmp = new List<byte>();
            foreach (byte id in this._listIdSeq) {
                byte[] data = this._dicData[id];
                byte length = (byte)data.Length;
                listTmp.Add(id);
                listTmp.Add(length);
                listTmp.AddRange(data);
            }
            // E.g. a customer version entry (1+1+4 = 6 bytes) and one 8-byte key half (1+1+8 = 10)
            // total 16 and need no padding, while 20 bytes would round up to 32.
            total_len = listTmp.Count;
            if (total_len % 16 != 0) {
                int remind = total_len % 16;
                if (remind > 0) {
                    remind = 16 - remind;
                }
                total_len += remind;
            }

            // Writes straight to Console, so ConsoleX.DisableLog does not silence it.
            Console.WriteLine("new_OptionalInformation_length=" + total_len);

            if (listTmp.Count > total_len) {
                throw new Exception("OptionalInformation len exceed " + total_len);
            }
            // The 128 limit is checked on the unpadded count, so exactly 128 entry bytes pass and
            // give a 128-byte buffer.
            if (!is_allow_exceed_128 && listTmp.Count > 128) {
                throw new Exception("OptionalInformation length exceed 128");
            }
            byte[] buf = new byte[total_len];
            for (int i = 0; i < listTmp.Count; i++) {
                buf[i] = listTmp[i];
            }
            return buf;
        }
        //匯入
        public enum ChangeType {
            image_version,//修改檔案內的版本號
            customer_version,
            auth_key_DSP_PARAM,
            auth_key_AUDIO_DATA,
            auth_key_DSP_CODE,
            auth_key_MCU_CODE
        }
        /// <summary>
        /// ct should be one of the auth_key_* values, since changeVersion unpacks the value
        /// according to ct; a null or empty auth_key removes the stored key.
        /// </summary>
        public static List<byte> changeAuthKey(FileSystemTable.ImageName imgName, byte[] data, ChangeType ct, byte[] auth_key) {
            return changeVersion(imgName, data, ct, auth_key);
        }
        /// <summary>
        /// The six bytes go, in order, to the PRJ, MAIN, SUB, HWAIF, CT_DATA and RESOURCE header
        /// version fields.
        /// </summary>
        public static List<byte> changeImageVersion(FileSystemTable.ImageName imgName, byte[] data, Byte[] image_version) {
            if (image_version == null || image_version.Length != 6) {
                throw new Exception("image_version length must be 6");
            }
            return OptionalInformation.changeVersion(imgName, data, ChangeType.image_version, image_version);
        }
        public static List<byte> changeCustomerVersion(FileSystemTable.ImageName imgName, byte[] data, UInt32 ncv) {
            return OptionalInformation.changeVersion(imgName, data, ChangeType.customer_version, ncv);
        }
        /// <summary>
        /// Returns the whole rebuilt image. The first four bytes of data must equal the IMAGE_CODE
        /// or IMAGE_AWDC signature, or it throws not_support.
        /// </summary>
        static List<byte> changeVersion(FileSystemTable.ImageName imgName, byte[] data, ChangeType ct, object val) {
            UInt32 img_code = BitConverter.ToUInt32(data, 0);
            if (img_code != BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0) &&
                img_code != BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0)) {
                throw new Exception("not_support");
            }

            UInt32 ncv = 0;
            byte[] v = new byte[6];
            byte[] auth_key = new byte[0];
            if (ct == ChangeType.customer_version) {
                ncv = (UInt32)val;
            } else if (ct == ChangeType.image_version) {
                v = (byte[])val;
            } else if (isAuthKey(ct)) {
                auth_key = (byte[])val;
            } else { throw new Exception("not_support"); }




            // Stays null for single images; for cascades it holds the earlier images, which go
            // unchanged in front of the rebuilt last one.
            List<byte> listAllCascadeData = null;

            fs_code_image_header_t image_header = null;
            byte[] image_data = null;
            // Only MCU_CODE, AP_Code and AP_Parameter are read as cascades; other names read data
            // as one header followed by its payload.
            switch (imgName) {
                case FileSystemTable.ImageName.MCU_CODE:
                case FileSystemTable.ImageName.AP_Code:
                case FileSystemTable.ImageName.AP_Parameter:
                    //ミ新版本
                    ReadImageFile.ImageInfo img_info = ReadImageFile.fetchCascade(data);
                    // A top header whose UUID equals the TABL name returns an unchanged copy of
                    // data, so such images are not edited.
                    if (img_info._code_image_header != null) {
                        if (img_info._code_image_header.getUUID().Equals(AP_Element_Table.UUID_Name.TABL.ToString())) {
                            List<byte> listErr = new List<byte>();
                            listErr.AddRange(data);
                            return listErr;
                        }
                    }
                    listAllCascadeData = new List<byte>();
                    // All cascade entries except the last are copied as they are, each followed by
                    // alignment fill, because only the last one is rewritten.
                    for (int i = 0; i < img_info._cascade_code_image_header.Length - 1; i++) {
                        listAllCascadeData.AddRange(img_info._cascade_code_image_header[i].image_data);
                        Utils.fourBytesAlignment(listAllCascadeData, 16, 0xFF);
                    }
                    // Only the header and exactly _image_length payload bytes are kept, here and
                    // in the single-image case below; any later bytes are not carried into the
                    // result.
                    BinaryReader br = new BinaryReader(new MemoryStream(img_info._cascade_code_image_header[img_info._cascade_code_image_header.Length - 1].image_data));
                    image_header = fs_code_image_header_t.read(br, true);
                    image_data = br.ReadBytes((int)image_header._image_length);
                    break;
                default:
                    //舊檔
                    using (MemoryStream ms = new MemoryStream(data)) {
                        BinaryReader br_ms = new BinaryReader(ms);
                        image_header = fs_code_image_header_t.read(br_ms, true);
                        image_data = br_ms.ReadBytes((int)image_header._image_length);
                        Console.WriteLine("br.BaseStream.Position=" + br_ms.BaseStream.Position);
                        Console.WriteLine("br.BaseStream.Length=" + br_ms.BaseStream.Length);
                    }
                    break;


            }
            if (image_header == null || image_data == null) {//null表示這個不是WF image
                throw new Exception("no_data");
            }
            if (ct == ChangeType.customer_version) {//cv
                // Reparses the optional data, sets ID 7 and reserialises it, which also moves ID 7
                // to the front. _image_offset only ever grows: with no version stored yet, 14
                // bytes of entries plus the 6-byte version make 20, padded to 32. An offset of 16
                // then becomes 32, while an offset of 48 stays 48. The key branch below follows
                // the same rule.
                OptionalInformation oi = new OptionalInformation(image_header._optional_data);
                oi.setCustomerVersion(ncv);
                image_header._optional_data = oi.toBytes((int)image_header._image_offset, true);
                if (image_header._optional_data.Length > image_header._image_offset) {
                    image_header._image_offset = (uint)image_header._optional_data.Length;
                }
            } else if (ct == ChangeType.image_version) {//image version
                image_header._image_version_PRJ = v[0];
                image_header._image_version_MAIN = v[1];
                image_header._image_version_SUB = v[2];
                image_header._image_version_HWAIF = v[3];
                image_header._image_version_CT_DATA = v[4];
                image_header._image_version_RESOURCE = v[5];
            } else if (isAuthKey(ct)) {
                byte[] k1 = null;
                byte[] k2 = null;
                // The first half takes the extra byte of an odd length: 16 bytes split 8 and 8,
                // and 5 bytes split 3 and 2. Null or empty leaves both halves null, so addData
                // deletes both IDs.
                if (auth_key != null && auth_key.Length > 0) {
                    if (auth_key.Length % 2 == 0) {
                        int remind = auth_key.Length / 2;
                        k1 = new byte[remind];
                        k2 = new byte[remind];
                        Array.Copy(auth_key, 0, k1, 0, remind);
                        Array.Copy(auth_key, remind, k2, 0, remind);
                    } else {
                        int remind = auth_key.Length / 2;
                        k1 = new byte[remind + 1];
                        k2 = new byte[remind];
                        Array.Copy(auth_key, 0, k1, 0, remind + 1);
                        Array.Copy(auth_key, remind + 1, k2, 0, remind);
                    }
                }

                byte key1, key2;
                getAuthKeyId(ct, out key1, out key2);
                OptionalInformation oi = new OptionalInformation(image_header._optional_data, false);
                oi.addData(key1, k1);
                oi.addData(key2, k2);
                image_header._optional_data = oi.toBytes((int)image_header._image_offset, true);
                if (image_header._optional_data.Length > image_header._image_offset) {
                    image_header._image_offset = (uint)image_header._optional_data.Length;
                }
            }
            List<byte> listFinal = new List<byte>();
            // The CRC is recomputed from the rebuilt bytes, so it must follow every header edit
            // above; alignment comes after it.
            listFinal.AddRange(image_header.toBytes());
            listFinal.AddRange(image_data);
            listFinal = ImageStruct.computeCRC_IMG_CODE(listFinal, true, false);
            // For cascades, the earlier images come first and the joined list is aligned once
            // more.
            if (listAllCascadeData != null) {
                List<byte> ret = new List<byte>();
                ret.AddRange(listAllCascadeData);
                ret.AddRange(listFinal);
                Utils.fourBytesAlignment(ret, 4, 0xff);
                return ret;
            }


            Utils.fourBytesAlignment(listFinal, 4, 0xff);
            return listFinal;
        }
    }
}
