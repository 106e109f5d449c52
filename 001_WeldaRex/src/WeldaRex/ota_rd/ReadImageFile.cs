/*
 * Parses firmware image files held in memory into a list of ImageInfo entries, a full-image header
 * and a file system table, and can rebuild a full flash image from them. read picks the path.
 * Buffers with a full-image length go to readFullImage. Buffers that start with an image header go
 * straight to getImage. Anything else is first passed through Utils.unzipDecryptBytes and then
 * read as a full image. readFullImage checks the leading header CRC, locates the file system
 * table, cuts out each file element and hands it to getImage. getImage dispatches by signature to
 * fetchCode, fetchCascade, fetchImageData or AP_Element_Table, and the fillImageInfo overloads
 * fill in the fields. build goes the other way: it places each image at its table offset,
 * refreshes the header CRCs and prepends the header.
 */
using System;
using System.IO;
using System.Linq;
using WeldaRex.enum_struct;
using System.Collections.Generic;
using System.Text;
using WeldaRex.mmi_db.dao;
using WeldaRex.enum_struct.ap;
using WeldaRex.mmi_excel2xml;
using VELROVIO;

namespace WeldaRex.ota_rd
{
    public class ReadImageFile
    {
        /// <summary>
        /// Used only in read, to record a failed unzip or decrypt before returning with no images.
        /// </summary>
        private LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Entries are added in the order of the file system table elements. getImageInfo and
        /// remove act on the first entry with a given name, while getImageDic and getAllImage keep
        /// the last one.
        /// </summary>
        public List<ImageInfo> _listImageInfo = new List<ImageInfo>();
        /// <summary>
        /// Starts as an empty header so the properties can be read before any parse. readFullImage
        /// replaces it only when exactly 32 header bytes precede the flash data, and
        /// initFullImageHeader replaces it outright.
        /// </summary>
        private FullImageHeader _fullImageHeader = new FullImageHeader();
        private bool _isReadImageData = false;
        /// <summary>
        /// Holds the four bytes that readFullImage reads right after the header and before the file
        /// system table. build does not write them back, so that area stays 0xFF in a rebuilt
        /// image.
        /// </summary>
        private byte[] _updateBitMap;
        /// <summary>
        /// Null until readFullImage or changeFST sets it. isFullImage returns false while it is
        /// null, and build dereferences it directly.
        /// </summary>
        private FileSystemTable _fst;
        public string filename = "";
        /// <summary>
        /// Set by fetchCode from the byte that follows the DSP_PARAM code header in its stream.
        /// </summary>
        private byte _dsp_tbl_version;
        /// <summary>
        /// Raw bytes of the NVDS element, kept as-is rather than parsed. build writes them back
        /// only when asked to include NVDS, and only if they fit the element.
        /// </summary>
        private byte[] _nvds_data;

        public byte Project_ID { get { return _fullImageHeader._project_id; } }
        public byte PA { get { return _fullImageHeader._pa; } }
        public byte ECO { get { return _fullImageHeader._eco; } }
        public byte DSP_Tbl_Version { get { return _dsp_tbl_version; } }
        /// <summary>
        /// Hands out the result of copy() instead of the held header instance.
        /// </summary>
        public FullImageHeader FullImageHeader { get { return _fullImageHeader.copy(); } }

        public ReadImageFile() { }

        /// <summary>
        /// Parses the buffer immediately through read and writes the elapsed seconds to ConsoleX.
        /// The image list may still be empty afterwards if decryption fails.
        /// </summary>
        public ReadImageFile(byte[] buf, bool isReadImageData = true)
        {
            _isReadImageData = isReadImageData;
            DateTime t = DateTime.Now;
            this.read(buf);
            ConsoleX.WriteLine("read_image_time=" + DateTime.Now.Subtract(t).TotalSeconds.ToString());
        }

        /// <summary>
        /// Builds a new list, but it holds the same ImageInfo objects as this instance. The header
        /// goes through its copy(), while the bitmap, NVDS array and file system table are shared
        /// by reference. Assigning ii.data on an entry in either instance, as setDeviceName and
        /// changeAuthKey do, is therefore seen by both.
        /// </summary>
        public ReadImageFile copy()
        {
            ReadImageFile rif = new ReadImageFile();
            rif._listImageInfo.AddRange(this._listImageInfo);
            rif._fullImageHeader = _fullImageHeader.copy();
            rif._isReadImageData = _isReadImageData;
            rif._updateBitMap = _updateBitMap;
            rif._fst = _fst;
            rif.filename = this.filename;
            rif._dsp_tbl_version = _dsp_tbl_version;
            rif._nvds_data = _nvds_data;
            return rif;
        }

        /// <summary>
        /// A zero password length means no password, so any key passes. Otherwise the hashed scheme
        /// is tried first and the older byte-shift scheme second, and either match is accepted.
        /// </summary>
        public bool checkPassword(string key)
        {
            if (_fullImageHeader._password_len == 0) { return true; }
            return checkPasswordNew(key) || checkPasswordOld(key);
        }

        public bool hasPassword()
        {
            return _fullImageHeader._password_len > 0;
        }

        /// <summary>
        /// Accepts only stored lengths from 1 to 16. It shifts every byte of the stored array, not
        /// just password_len of them, and decodes the result with the system default encoding
        /// before comparing. The byte cast wraps, so a stored 0x01 becomes 0xFF.
        /// </summary>
        private bool checkPasswordOld(string key)
        {
            byte password_len = _fullImageHeader._password_len;
            if (password_len > 0 && password_len <= 0x10)
            {
                byte[] pwd = (byte[])_fullImageHeader._password.Clone();
                for (int i = 0; i < pwd.Length; i++) pwd[i] = (byte)(pwd[i] - 2);      // 減去2
                string g_NVDS_password = System.Text.Encoding.Default.GetString(pwd);
                return key.Equals(g_NVDS_password);
            }
            return false;
        }

        /// <summary>
        /// Hashes the key the same way setPassword does and compares the 16-byte result with the
        /// stored array through Utils.isSame.
        /// </summary>
        private bool checkPasswordNew(string key)
        {
            byte[] passwd = sha_passwd(key);
            byte[] pwd = _fullImageHeader._password;
            return Utils.isSame(passwd, pwd);
        }

        /// <summary>
        /// Setting the length to zero makes checkPassword accept any key. The first 16 stored bytes
        /// are then overwritten with random data, which needs a stored array of at least 16 bytes
        /// or Array.Copy throws.
        /// </summary>
        public void clearPassword()
        {
            _fullImageHeader._password_len = 0;
            Random rnd = new Random();
            byte[] tmp = new byte[16];
            rnd.NextBytes(tmp);
            Array.Copy(tmp, 0, _fullImageHeader._password, 0, tmp.Length);
        }

        /// <summary>
        /// Stores the 16-byte digest from sha_passwd as the password and its length (16) as
        /// password_len. A null key fails at key.Length before hashing.
        /// </summary>
        public void setPassword(string key)
        {
            if (key.Length == 0) { throw new Exception("Password can not be Empty"); }
            byte[] hash_bytes = sha_passwd(key);
            _fullImageHeader._password_len = (byte)hash_bytes.Length;
            _fullImageHeader._password = hash_bytes;
        }
        /// <summary>
        /// Produces 16 bytes from the SHA-256 digest of the UTF-8 key. It keeps digest bytes 0 to
        /// 13, then appends the byte-wrapped sum of the even-indexed digest bytes. The running sum
        /// then continues over the odd-indexed bytes, so the last byte is the sum of all 32 digest
        /// bytes modulo 256. For example, if the even bytes add up to 0x0F34 and all bytes to
        /// 0x1E90, the two appended bytes are 0x34 and 0x90.
        /// </summary>
        private static byte[] sha_passwd(string key)
        {
            System.Security.Cryptography.SHA256CryptoServiceProvider sha256CSP = new System.Security.Cryptography.SHA256CryptoServiceProvider();
            byte[] key_bytes = Encoding.UTF8.GetBytes(key);
            byte[] hash_bytes = sha256CSP.ComputeHash(key_bytes);
            List<byte> hash_bytes2 = new List<byte>();
            for (int i = 0; i < 14; i++) { hash_bytes2.Add(hash_bytes[i]); }
            byte c; c = 0;
            for (int i = 0; i < hash_bytes.Length; i += 2) { c += hash_bytes[i]; }
            hash_bytes2.Add(c);
            for (int i = 1; i < hash_bytes.Length; i += 2) { c += hash_bytes[i]; }
            hash_bytes2.Add(c);
            return hash_bytes2.ToArray();

        }

        public FileSystemTable getFileSystemTable() { return _fst; }


        /// <summary>
        /// Writes the project id in decimal and PA and ECO in hexadecimal, one per line.
        /// </summary>
        public string toHeaderInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("project_id=").Append(_fullImageHeader._project_id).Append(Environment.NewLine);
            sb.Append("pa=0x").Append(PA.ToString("X")).Append(Environment.NewLine);
            sb.Append("eco=0x").Append(_fullImageHeader._eco.ToString("X")).Append(Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// Finds the first entry with the given name and removes it. Returns false when no entry
        /// has that name.
        /// </summary>
        public bool remove(FileSystemTable.ImageName name)
        {
            ImageInfo ii = null;
            foreach (ImageInfo i in _listImageInfo)
            {
                if (i.name == name)
                {
                    ii = i;
                    break;
                }
            }
            return ii != null && _listImageInfo.Remove(ii);
        }

        /// <summary>
        /// One parsed image. data holds the bytes used when rebuilding. Which header member is
        /// filled (single code header, cascade list or data header) depends on the parse path that
        /// produced the entry.
        /// </summary>
        public class ImageInfo
        {
            /// <summary>
            /// optional_data 設定項目值
            /// </summary>
            internal Dictionary<string, string> attr = new Dictionary<string, string>();

            public int code_id = -1;

            public string comment = "";

            public byte[] image_signature;
            /// <summary>
            /// Holds the CRC-processed buffer for a single code image, the concatenated and
            /// 16-byte-padded segments for a cascade, or header plus image_length bytes for a data
            /// image.
            /// </summary>
            public byte[] data;
            public string image_version;
            public string optional_data;

            public ushort format_version;
            public uint customer_version;

            public bool is_code_format;
            public fs_code_image_header_t _code_image_header;

            internal img_header_data_t _img_header_data_t;
            public FileSystemTable.ImageName name = FileSystemTable.ImageName.UNKNOW;
            public string local_filename = "";
            public DateTime LastWriteTime = DateTime.Now;

            /// <summary>
            /// One header per cascade segment, kept in the order read from the stream. Several
            /// members treat the last one as the carrier of version and optional data.
            /// </summary>
            internal fs_code_image_header_t[] _cascade_code_image_header;
            internal AP_Element_Table.AP_Element _AP_Element;

            /// <summary>
            /// Built from the header CRC text. For a cascade, the segment strings are joined with
            /// an underscore.
            /// </summary>
            internal string crc_str;

            /// <summary>
            /// OTA 需要用到 切分 Image 的資料
            /// </summary>
            public byte[] img_other_data;

            /// <summary>
            /// image長度 (A+B)
            /// </summary>
            /// <returns></returns>
            public int getImageLength()
            {
                // For an AP table image, the length is the sum of header size, image offset and
                // image length over all cascade headers. Two headers of (64, 0, 500) and (64, 0,
                // 1000) give 1628. Every other image reports the length of data, or 0 when data is
                // null.
                if (is_AP_Table_Image())
                {
                    if (_cascade_code_image_header != null && _cascade_code_image_header.Length > 0)
                    {
                        uint length = 0;
                        foreach (fs_code_image_header_t h in _cascade_code_image_header)
                        {
                            length += h._size + h._image_offset + h._image_length;
                        }
                        return (int)length;
                    }
                }
                return data == null ? 0 : data.Length;
            }

            /// <summary>
            /// Returns the cascade headers when present, otherwise the single code header,
            /// otherwise the data header. The array is empty when none is set.
            /// </summary>
            public object[] to_header()
            {
                List<object> res = new List<object>();
                if (_cascade_code_image_header != null) res.AddRange(_cascade_code_image_header);
                else if (_code_image_header != null) res.Add(_code_image_header);
                else if (_img_header_data_t != null) res.Add(_img_header_data_t);
                return res.ToArray();
            }

            /// <summary>
            /// 取得 Auth Key
            /// ct = CDD_0 => Music Key 0, ct CDD_2 => music Key 1 ..以此類推
            /// </summary>
            /// <param name="ct"></param>
            /// <returns></returns>
            public byte[] getAuthKey(OptionalInformation.ChangeType ct)
            {
                // The last cascade header's optional data takes precedence. If the cascade is
                // absent, or its last header has no optional data, the single code header is
                // tried. Returns null when neither has optional data.
                if (_cascade_code_image_header != null && _cascade_code_image_header[_cascade_code_image_header.Length - 1] != null)
                {
                    if (_cascade_code_image_header[_cascade_code_image_header.Length - 1]._optional_data != null)
                    {
                        OptionalInformation oi = new OptionalInformation(_cascade_code_image_header[_cascade_code_image_header.Length - 1]._optional_data, false);
                        return oi.getAuthKey(ct);
                    }
                }
                if (_code_image_header != null)
                {
                    if (_code_image_header._optional_data != null)
                    {
                        OptionalInformation oi = new OptionalInformation(_code_image_header._optional_data, false);
                        return oi.getAuthKey(ct);
                    }
                }
                return null;
            }

            public bool isCPT()
            {
                // Only MCU, DSP and DHA code images can qualify. It is true when the reserved byte
                // _rsvd8 of the single header, or of the last cascade header, equals 236.
                if (this.name == FileSystemTable.ImageName.MCU_CODE || this.name == FileSystemTable.ImageName.DSP_CODE || this.name == FileSystemTable.ImageName.DHA_CODE)
                {
                    if (this._code_image_header != null && this._code_image_header._rsvd8 == 236) return true;
                    if (this._cascade_code_image_header != null && this._cascade_code_image_header.Length > 0 && this._cascade_code_image_header[this._cascade_code_image_header.Length - 1]._rsvd8 == 236) return true;
                }
                return false;
            }

            /// <summary>
            /// Requires exactly one cascade header, an AP code or AP parameter name, and a UUID
            /// that AP_Element_Table maps to a known value other than 0 and Unknown.
            /// </summary>
            public bool is_AP_Image_Element()
            {
                if (_cascade_code_image_header == null) { return false; }
                if (_cascade_code_image_header.Length != 1) { return false; }
                if (this.name != FileSystemTable.ImageName.AP_Code && this.name != FileSystemTable.ImageName.AP_Parameter) { return false; }
                AP_Element_Table.UUID_Name antn = AP_Element_Table.getUUID(_cascade_code_image_header[0].getUUID());
                return antn != 0 && antn != AP_Element_Table.UUID_Name.Unknown;
            }

            /// <summary>
            /// An AP image counts as a table when its first cascade header's UUID text equals the
            /// name of UUID_Name.TABL.
            /// </summary>
            public bool is_AP_Table_Image()
            {
                if (_cascade_code_image_header == null) { return false; }
                if (_cascade_code_image_header.Length == 0) { return false; }
                if (this.name != FileSystemTable.ImageName.AP_Code && this.name != FileSystemTable.ImageName.AP_Parameter) { return false; }
                return _cascade_code_image_header[0].getUUID().Equals(AP_Element_Table.UUID_Name.TABL.ToString());
            }

            /// <summary>
            /// Resolves the UUID from the first cascade header, falling back to the single code
            /// header, then to Unknown.
            /// </summary>
            public AP_Element_Table.UUID_Name get_UUID()
            {
                if (_cascade_code_image_header != null && _cascade_code_image_header.Length > 0)
                {
                    return AP_Element_Table.getUUID(_cascade_code_image_header[0].getUUID());
                }
                else if (_code_image_header != null)
                {
                    return AP_Element_Table.getUUID(_code_image_header.getUUID());
                }
                return AP_Element_Table.UUID_Name.Unknown;
            }

            /// <summary>
            /// Produces one line per cascade header, in the form "uuid (version)". Returns an empty
            /// string when there is no cascade.
            /// </summary>
            public string get_UUID_No()
            {
                if (_cascade_code_image_header == null) return "";
                StringBuilder sb = new StringBuilder();
                foreach (fs_code_image_header_t h in _cascade_code_image_header)
                {
                    if (sb.Length > 0) sb.Append(Environment.NewLine);
                    sb.Append(h.getUUID() + " (" + h.ToVersionString() + ")");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Joins the version with the commit information that FullImageFindXML extracts from
            /// the optional data text.
            /// </summary>
            public String getMappingVersion()
            {
                return this.image_version + "_" + FullImageFindXML.fetch_commit_info(this.optional_data);
            }

            /// <summary>
            /// Returns a new list filled from data, so changes to the list leave the entry's array
            /// alone. The list is empty when data is null.
            /// </summary>
            public List<byte> getImageData()
            {
                List<byte> data = new List<byte>();
                if (this.data != null) { data.AddRange(this.data); }
                return data;
            }

            /// <summary>
            /// Puts the trimmed version, the optional data and the CRC text on separate lines,
            /// skipping any that is null and skipping blank optional data.
            /// </summary>
            public string getVersionOptionalData()
            {
                StringBuilder sb = new StringBuilder();
                if (image_version != null) sb.Append(image_version.Trim());
                if (optional_data != null && optional_data.Trim().Length > 0)
                {
                    if (sb.Length > 0) sb.Append(Environment.NewLine);
                    sb.Append(optional_data.Trim());
                }
                if (crc_str != null)
                {
                    if (sb.Length > 0) sb.Append(Environment.NewLine);
                    sb.Append(crc_str);
                }
                return sb.ToString();
            }

            /// <summary>
            /// Uses CRLF between fields. customer_version is formatted through
            /// Utils.uintToVersionText.
            /// </summary>
            public override string ToString()
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("name=").Append(this.name).Append("\r\n");
                builder.Append("image_version=" + this.image_version).Append("\r\n");
                builder.Append("format_version=" + this.format_version).Append("\r\n");
                builder.Append("customer_version=" + Utils.uintToVersionText(this.customer_version)).Append("\r\n");
                builder.Append("crc_str=" + this.crc_str).Append("\r\n");
                builder.Append("data_length=" + (this.data == null ? 0 : this.data.Length));
                return builder.ToString();
            }
        }

        /// <summary>
        /// Parses the bytes as a separate ReadImageFile and uses its first image. If the bytes have
        /// a full-image length, that is the first image of the parsed full image. The name must
        /// match, or an exception is thrown. The first entry with that name is replaced; if none
        /// exists, the image is appended.
        /// </summary>
        public ImageInfo replace(FileSystemTable.ImageName name, byte[] data)
        {
            ReadImageFile rif_d = new ReadImageFile(data, false);
            if (rif_d._listImageInfo.Count == 0) { throw new Exception("no_image"); }
            ImageInfo writeImageInfo = rif_d._listImageInfo[0];
            if (writeImageInfo.name != name) { throw new Exception("image_name_not_match," + writeImageInfo.name + "!=" + name); }
            bool is_replace = false;
            for (int i = 0; i < this._listImageInfo.Count; i++)
            {
                if (this._listImageInfo[i].name == name)
                {
                    this._listImageInfo[i] = writeImageInfo;
                    is_replace = true;
                    break;
                }
            }
            if (!is_replace) { this._listImageInfo.Add(writeImageInfo); }
            return writeImageInfo;
        }
        /// <summary>
        /// Swaps the CUST_DEFAULT entry's data for the array returned by Cust_Image.setDeviceName.
        /// Throws when that image is absent. The CRC fields of the table element are not touched
        /// here.
        /// </summary>
        public void setDeviceName(string device_name)
        {
            ImageInfo ii = this.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
            if (ii == null) { throw new Exception("Cust_Data image not_found"); }
            byte[] newData = Cust_Image.setDeviceName(ii.data, device_name);
            ii.data = newData;
        }
        public string getDeviceName()
        {
            ImageInfo ii = this.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
            if (ii == null) { throw new Exception("Cust_Data image not_found"); }
            return Cust_Image.getDeviceName(ii.data);
        }
        /// <summary>
        /// Replaces the whole header, so password and CRC fields return to the defaults of a new
        /// FullImageHeader, and only these three values are set.
        /// </summary>
        public void initFullImageHeader(byte pa, byte eco, byte project_id)
        {
            this._fullImageHeader = new FullImageHeader();
            this._fullImageHeader._pa = pa;
            this._fullImageHeader._eco = eco;
            this._fullImageHeader._project_id = project_id;
        }

        /// <summary>
        /// Replaces the table that build uses for layout and that checkImageVersion uses to skip
        /// elements.
        /// </summary>
        public void changeFST(FileSystemTable fst)
        {
            _fst = fst;
        }

        /// <summary>
        /// Does nothing unless this is a full image. It maps the project id to a chip id version
        /// and then checks every image against it, throwing an Exception with a readable message on
        /// the first failure. Project 267c alone expects old-format data headers; all other known
        /// projects expect code-format headers. Exact project ids are tested before the family
        /// helpers, so an id that both would match takes the exact branch. An unrecognized project
        /// id throws.
        /// </summary>
        public void checkImageVersion(bool isCheckAllImageVersionFirst2Code = false)
        {
            if (!isFullImage()) { return; }
            bool isNewFormat = true;
            UInt32 chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_C;
            if (Project_ID == C_PROJECT.project_id_267c)
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_C;
                isNewFormat = false;
            }
            else if (Project_ID == C_PROJECT.project_id_267g)
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_G;
            }
            else if (Project_ID == C_PROJECT.project_id_279)
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_279_A;
            }
            else if (VersionCheckUtil.is279cproject(Project_ID))
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_279_C;
            }
            else if (Project_ID == C_PROJECT.project_id_281c)
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_281_C;
            }
            else if (VersionCheckUtil.is281project(Project_ID))
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_281_A;
            }
            else if (VersionCheckUtil.is327project(Project_ID))
            {
                chipIDVersion = VersionCheckUtil.CHIP_ID_VERSION_327_min;
            }
            else
            {
                throw new Exception("unknow_project_id=" + this.Project_ID);
            }

            // When both MCU and DSP code exist, their versions are cross-checked through
            // VersionCheckUtil.checkHWAIF before the per-image loop.
            ImageInfo iiMCUCode = this.getImageInfo(FileSystemTable.ImageName.MCU_CODE);
            ImageInfo iiDSPCode = this.getImageInfo(FileSystemTable.ImageName.DSP_CODE);

            if (iiMCUCode != null && iiDSPCode != null)
            {
                VersionCheckUtil.checkHWAIF(iiMCUCode.image_version, iiDSPCode.image_version);
            }
            foreach (ImageInfo ii in this._listImageInfo)
            {
                // _fst is never null here because isFullImage requires it. Images whose element is
                // missing or not valid in the table are skipped.
                if (this._fst != null)
                {
                    FileSystemTable.FileElement fe = _fst.getFileElement(ii.name);
                    if (fe == null || !fe.isValid())
                    {
                        continue;
                    }
                }

                // Each code image must match the chip id. MCU code must also carry the header's
                // project id in its version. A 279c_ha version is accepted as 279c when the header
                // says 279c.
                if (ii.name == FileSystemTable.ImageName.MCU_CODE || ii.name == FileSystemTable.ImageName.DSP_CODE ||
                    ii.name == FileSystemTable.ImageName.DHA_CODE)
                {
                    if (!VersionCheckUtil.isChipIdMCUCodeMatch(chipIDVersion, ii.image_version))
                    {
                        throw new Exception(ii.name + " version not match\r\n Version : " + ii.image_version);
                    }
                    byte ver_pid = VersionCheckUtil.toProjectId(ii.image_version);
                    if (ver_pid == C_PROJECT.project_id_279c_ha && Project_ID == C_PROJECT.project_id_279c)
                        ver_pid = C_PROJECT.project_id_279c;
                    if (ii.name == FileSystemTable.ImageName.MCU_CODE && ver_pid != this.Project_ID)
                    {
                        throw new Exception("image version format error" + Environment.NewLine +
                            "image version format should be : " + VersionCheckUtil.getImageVersionFormat(this.Project_ID) + Environment.NewLine +
                            ii.name + " image version : " + ii.image_version);
                    }
                }
                // These data images must use the header format chosen above: code format for new
                // projects, old format for 267c.
                if (ii.name == FileSystemTable.ImageName.CUST_DEFAULT ||
                    ii.name == FileSystemTable.ImageName.DSP_PARAM ||
                    ii.name == FileSystemTable.ImageName.MP_DATA ||
                    ii.name == FileSystemTable.ImageName.AUDIO_DATA ||
                    ii.name == FileSystemTable.ImageName.Customer0)
                {
                    if (isNewFormat != ii.is_code_format)
                    {
                        string msg = ii.name + " header format not match" + Environment.NewLine;
                        if (iiMCUCode != null)
                        {
                            msg += "MCU Version : " + iiMCUCode.image_version + Environment.NewLine;
                        }
                        msg += ii.name + " header format : " + (ii.is_code_format ? "NEW" : "OLD") + " " + Environment.NewLine;
                        throw new Exception(msg);
                    }
                }

                // The 279, 281 and 327 families require the CRC32 format version, while 267c and
                // 267g must not use it.
                if (VersionCheckUtil.is279(chipIDVersion) || VersionCheckUtil.is281(chipIDVersion) ||
                    VersionCheckUtil.is327(chipIDVersion))
                {
                    if (ii.format_version != VersionCheckUtil.FORMAT_VERSION_CRC32)
                    {
                        throw new Exception(ii.name + " 279 image format_version must be 5 \r\n format_version : " + ii.format_version);
                    }
                }
                else if (chipIDVersion == VersionCheckUtil.CHIP_ID_VERSION_C || chipIDVersion == VersionCheckUtil.CHIP_ID_VERSION_G)
                {
                    if (ii.format_version == VersionCheckUtil.FORMAT_VERSION_CRC32)
                    {
                        throw new Exception(ii.name + " 267 image format_version can NOT be 5 \r\n format_version : " + ii.format_version);
                    }
                }
                // Runs only when requested, MCU code exists and the project uses the new format.
                // Each image version must share its first two codes with the MCU version, either
                // in the normal or in the HA form.
                if (isCheckAllImageVersionFirst2Code && iiMCUCode != null)
                {
                    if (isNewFormat && !VersionCheckUtil.isCodeVersionMatchFirst2(iiMCUCode.image_version, ii.image_version)
                        && !VersionCheckUtil.isCodeVersionMatchFirst2_HA(iiMCUCode.image_version, ii.image_version)
                        )
                    {
                        throw new Exception("first two codes of image version not the same" + Environment.NewLine +
                            "MCU Code image version : " + iiMCUCode.image_version + Environment.NewLine +
                            ii.name + " image version : " + ii.image_version);
                    }
                }
            }
        }
        /// <summary>
        /// Example with this.filename "abc_L_1234.img", is_tws true, is_left false and crc 0x1A2B.
        /// "_L_" becomes "_R_", ".img" and the text after the last underscore are removed to give
        /// "abc_R", and the CRC bytes are appended in BitConverter order, giving "abc_R_2B1A.img"
        /// on a little-endian machine. With "name_v1.img", is_tws true and left, no marker is
        /// found, so the result is "name_L__2B1A.img".
        /// </summary>
        public string getNewFullImageFilename(ushort crc, bool is_tws = false, bool is_left = true)
        {
            string filename = this.filename;
            bool is_replace = false;
            if (is_tws)
            {
                if (filename.IndexOf("_L_") != -1)
                {
                    filename = filename.Replace("_L_", is_left ? "_L_" : "_R_");
                    is_replace = true;
                }
                else if (filename.IndexOf("_R_") != -1)
                {
                    filename = filename.Replace("_R_", is_left ? "_L_" : "_R_");
                    is_replace = true;
                }
            }

            if (filename.ToLower().EndsWith(".img")) { filename = filename.Substring(0, filename.Length - ".img".Length); }
            if (filename.LastIndexOf("_") != -1) { filename = filename.Substring(0, filename.LastIndexOf("_")); }
            if (is_tws && !is_replace) { filename = filename + (is_left ? "_L_" : "_R_"); }
            filename = filename + "_" + BitConverter.ToString(BitConverter.GetBytes(crc)).Replace("-", "") + ".img";
            return filename;
        }
        /// <summary>
        /// Creates a buffer of flash_size bytes filled with 0xFF. The table binary goes at offset
        /// 4, leaving room for the update bitmap, and element offsets count from the start of this
        /// buffer. An image larger than its element throws. Elements that are invalid or have no
        /// image stay 0xFF. The image CRC16 is stored in the header before computeCRC runs, and the
        /// header bytes are then prepended. This mutates _fullImageHeader.
        /// </summary>
        public byte[] build(bool is_check_image_version = true, bool is_include_nvds = false)
        {
            if (is_check_image_version) checkImageVersion();
            byte[] fstBinary = _fst.toBinary();
            byte[] restmp = new byte[_fst.flash_size];
            for (int i = 0; i < restmp.Length; i++) { restmp[i] = 255; }

            int offset_fst = 0;
            Array.Copy(fstBinary, 0, restmp, offset_fst + 4, fstBinary.Length);

            Dictionary<FileSystemTable.ImageName, byte[]> imgList = getImageDic();
            if (this.getImageInfo(FileSystemTable.ImageName.MCU_CODE) == null) { throw new Exception("MCU Code not found"); }
            foreach (FileSystemTable.FileElement fe in _fst.toFileElements())
            {
                if (is_include_nvds && fe.name == FileSystemTable.ImageName.NVDS && _nvds_data != null && _nvds_data.Length <= fe.size)
                {
                    long fs_offset = offset_fst + fe.offset;
                    Array.Copy(_nvds_data, 0, restmp, (int)fs_offset, _nvds_data.Length);
                }
                else if (imgList.ContainsKey(fe.name) && fe.isValid())
                {
                    byte[] img = imgList[fe.name];
                    if (img.Length > fe.size) { throw new Exception("image_size exceed fst size," + fe.ToString()); }
                    long fs_offset = offset_fst + fe.offset;
                    Array.Copy(img, 0, restmp, (int)fs_offset, img.Length);
                }
            }
            _fullImageHeader._crc16_image = Crc16.ComputeCRC16(restmp);
            _fullImageHeader.computeCRC();
            List<byte> result = new List<byte>();
            result.AddRange(_fullImageHeader.toImageData());
            result.AddRange(restmp);
            // When the global FunctionFlag is set, the finished image is zipped and encrypted.
            // read reverses this through its unzip path.
            if (FunctionFlag.IS_ENCRYPTION_IMAGE) { return Utils.zipEntryptBytes(result.ToArray()); }
            return result.ToArray();
        }

        /// <summary>
        /// Applies only to the listed lengths. The header size is the excess over 1 MiB or 2 MiB,
        /// so 0x100020 gives 0x20 and returns the 0x100000 bytes after it. On a CRC mismatch the
        /// exception is swallowed and the original buffer is returned unchanged, as it is for a
        /// zero-size header.
        /// </summary>
        internal static byte[] skipHeader(byte[] buf)
        {
            if (buf.Length == 0x100020 || buf.Length == 0x100010 || buf.Length == 0x100000 || buf.Length == 0x200000 || buf.Length == 0x200020)
            {
                // try to check + skip image header
                int iStept = buf.Length - 0x100000;
                if (buf.Length >= 0x200000) { iStept = buf.Length - 0x200000; }
                if (iStept == 0) { return buf; }
                try
                {
                    return checkFullImageCRC(buf, iStept);
                }
                catch (Exception)
                {
                }
            }
            return buf;
        }

        /// <summary>
        /// Flash sizes of 1, 2 or 8 MiB are recognized, each either bare or preceded by a 0x20-byte
        /// header.
        /// </summary>
        public static bool isFullImageLength(int length)
        {
            return length == 0x100000      // full image without header
                || length == 0x100020      // full image with 0x100000 header
                || length == 0x200000      // full image without header
                || length == 0x200020	// full image with 0x200000 header
                || length == 0x800000	// full image without header
                || length == 0x800020;	// full image with 0x800000 header

        }

        public void read(byte[] buf)
        {
            // The length test comes first, so a full image is never mistaken for a single image
            // even if its first bytes look like an image header.
            if (isFullImageLength(buf.Length))
            {
                readFullImage(buf);
                return;
            }
            if (ImageSignature.isStartWithImageHeader(buf))
            {
                ImageInfo ii = getImage(buf);
                // A single image whose length is not a multiple of 4 is allowed only when its
                // version maps to project 267c or 267g. Otherwise the throw that forms this if's
                // body runs.
                if (buf.Length % 4 != 0)
                {
                    byte project_id = VersionCheckUtil.toProjectId(ii.image_version);
                    if (project_id != C_PROJECT.project_id_267c
                        && project_id != C_PROJECT.project_id_267g)

                        throw new Exception("image_file_length must be divisible by 4, image_file_length=" + buf.Length);
                }
                if (ii != null) { this._listImageInfo.Add(ii); }
            }
            else
            {
                // When the buffer is neither a full image nor an image header, it is treated as
                // zipped and encrypted. A failure is logged and read returns quietly with no
                // images. A success goes to readFullImage whatever its length.
                try
                {
                    buf = Utils.unzipDecryptBytes(buf);
                }
                catch (Exception e)
                {
                    _log.writeError(e);
                    return;
                }
                readFullImage(buf);
            }
        }

        /// <summary>
        /// The header size is the excess over the largest flash size (1, 2 or 8 MiB) not above the
        /// length. For 0x800020 the three assignments give successively smaller values, ending at
        /// 0x20.
        /// </summary>
        private void readFullImage(byte[] buf)
        {
            int iStept = buf.Length - 0x100000;
            if (buf.Length >= 0x200000) { iStept = buf.Length - 0x200000; }
            if (buf.Length >= 0x800000) { iStept = buf.Length - 0x800000; }

            if (iStept > 0)
            {
                // A header CRC mismatch throws "CRC Error" and stops the parse before anything is
                // stored.
                checkFullImageCRC(buf, iStept);
            }
            BinaryReader br = new BinaryReader(new MemoryStream(buf));
            byte[] fullImgHeaderBin = br.ReadBytes(iStept);
            // Only a 32-byte header is decoded. A 0x10-byte header is consumed but leaves the
            // current header unchanged.
            if (fullImgHeaderBin.Length == 32)
            {
                this._fullImageHeader = new FullImageHeader(fullImgHeaderBin);
            }
            // Element offsets in the file system table are relative to this position, the start of
            // the update bitmap.
            long offset_fst = br.BaseStream.Position;
            this._updateBitMap = br.ReadBytes(4);
            // Project_ID comes from the header just read, or is 0-valued when there was none. It
            // is passed on to the table lookup.
            this._fst = FileSystemTable.findFileSystemTable(br, Project_ID);
            this._nvds_data = null;
            foreach (FileSystemTable.FileElement fe in _fst.toFileElements())
            {
                // Elements whose size or offset field is uint.MaxValue are skipped, as is the OTA
                // temporary area.
                if (fe.size == uint.MaxValue || fe.offset == uint.MaxValue) { continue; }
                if (fe.name == FileSystemTable.ImageName.OTA_Tmp) { continue; }
                // The stream is repositioned for every element because the table search and
                // earlier element reads leave it elsewhere.
                br.BaseStream.Position = offset_fst;
                br.BaseStream.Seek(fe.offset, SeekOrigin.Current);
                byte[] imgb = br.ReadBytes((int)fe.size);
                if (fe.name == FileSystemTable.ImageName.NVDS) { this._nvds_data = imgb; continue; }

                try
                {
                    // getImage returns null for bytes with no recognized signature, and those
                    // elements are dropped silently. For parsed images, the element's CRC16, CRC32
                    // and local size are updated from ii.data, which can differ from the raw
                    // slice. A parse error is rethrown as a new Exception prefixed with the
                    // element name.
                    ImageInfo ii = getImage(imgb);
                    if (ii != null)
                    {
                        fe.crc16 = Crc16.ComputeCRC16(ii.data);
                        fe.crc32 = Crc32.crc32_mpeg2(ii.data, uint.MaxValue);
                        fe.image_size_local = (uint)ii.data.Length;
                        this._listImageInfo.Add(ii);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(fe.name + " : " + ex.Message);
                    throw new Exception(fe.name + " : " + ex.Message);
                }
            }
            // Without a project id in the header, it is taken from the MCU code version, or from
            // ROM when there is no MCU code. If neither exists, an exception is thrown.
            if (!_fullImageHeader.hasProjectId())
            {
                ImageInfo ii = getImageInfo(FileSystemTable.ImageName.MCU_CODE);
                if (ii == null) { ii = getImageInfo(FileSystemTable.ImageName.ROM); }
                if (ii == null) { throw new Exception("MCU Code not found"); }
                _fullImageHeader._project_id = VersionCheckUtil.toProjectId(ii.image_version);
            }
        }

        /// <summary>
        /// Rewrites the auth key in every CUST_DEFAULT entry by replacing its data with the array
        /// built by OptionalInformation.changeAuthKey.
        /// </summary>
        public void changeAuthKey(OptionalInformation.ChangeType ct, byte[] ak)
        {
            foreach (ImageInfo ii in this._listImageInfo)
            {
                if (ii.name == FileSystemTable.ImageName.CUST_DEFAULT)
                {
                    ii.data = OptionalInformation.changeAuthKey(ii.name, ii.data, ct, ak).ToArray();
                }
            }
        }



        /// <summary>
        /// Maps names to data arrays. When names repeat, the later entry wins.
        /// </summary>
        private Dictionary<FileSystemTable.ImageName, byte[]> getImageDic()
        {
            Dictionary<FileSystemTable.ImageName, byte[]> dict = new Dictionary<FileSystemTable.ImageName, byte[]>();
            foreach (ImageInfo ii in this._listImageInfo)
            {
                dict[ii.name] = ii.data;
            }
            return dict;
        }

        /// <summary>
        /// 是否完整的image檔案
        /// </summary>
        /// <returns></returns>
        public bool isFullImage()
        {
            // Needs both a table and a header project id. readFullImage always sets the id when it
            // can find MCU code or ROM.
            return this._fst != null && this._fullImageHeader.hasProjectId();
        }
        /// <summary>
        /// True as soon as any entry reports isCPT.
        /// </summary>
        public bool isCPT()
        {
            foreach (ImageInfo ii in this._listImageInfo)
            {
                if (ii.isCPT()) return true;
            }
            return false;
        }
        public string getDeviceLR()
        {
            ImageInfo ii = this.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
            if (ii == null) { throw new Exception("no_cust_data_image"); }
            return Cust_Image.getDeviceLR(ii.data);
        }

        /// <summary>
        /// Reads record 0x0F from the customer data. A clear 0x02 bit in its first byte means left,
        /// so 0x01 gives left and 0x03 gives right. Throws when the image, or a non-empty record,
        /// is missing.
        /// </summary>
        public bool isLeft()
        {
            ImageInfo ii = this.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
            if (ii == null) { throw new Exception("no_cust_data_image"); }
            byte[] data = Cust_Image.getDataByID(0x0F, ii.data);
            if (data != null && data.Length > 0) { return (data[0] & 0x02) == 0; }
            throw new Exception("unknow_left_or_right");
        }

        /// <summary>
        /// Adds up the data lengths of the listed images, leaving out MP_DATA unless has_mp is set.
        /// The result is not the flash size.
        /// </summary>
        public int getFullImageLength(bool has_mp = false)
        {
            int length = 0;
            foreach (ImageInfo ii in this.getImageList(has_mp))
            {
                length += ii.data == null ? 0 : ii.data.Length;
            }
            return length;
        }

        /// <summary>
        /// When names repeat, the later entry wins.
        /// </summary>
        public Dictionary<FileSystemTable.ImageName, ImageInfo> getAllImage()
        {
            Dictionary<FileSystemTable.ImageName, ImageInfo> res = new Dictionary<FileSystemTable.ImageName, ImageInfo>();
            foreach (ImageInfo ii in _listImageInfo)
            {
                res[ii.name] = ii;
            }
            return res;
        }

        /// <summary>
        /// Matches the two enum types by their name text. The result follows the order of names,
        /// keeps the first entry per name and skips names with no entry. A null or empty array
        /// returns getImageList(), which leaves out MP_DATA.
        /// </summary>
        public List<ImageInfo> getImageListByteName(AW_ImageName[] names)
        {
            if (names == null || names.Length == 0)
            {
                return getImageList();
            }
            List<ImageInfo> res = new List<ImageInfo>();
            foreach (AW_ImageName name in names)
            {
                foreach (ImageInfo ii in _listImageInfo)
                {
                    if (name.ToString().Equals(ii.name.ToString()))
                    {
                        res.Add(ii);
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// MP_DATA entries are left out unless has_mp is true. The other entries keep their order.
        /// </summary>
        public List<ImageInfo> getImageList(bool has_mp = false)
        {
            List<ImageInfo> list = new List<ImageInfo>();
            foreach (ImageInfo ii in this._listImageInfo)
            {
                if (ii.name == FileSystemTable.ImageName.MP_DATA && !has_mp) { continue; }
                list.Add(ii);
            }
            return list;
        }

        /// <summary>
        /// Returns the first entry with the given name, or null when there is none.
        /// </summary>
        public ImageInfo getImageInfo(FileSystemTable.ImageName imgn)
        {
            foreach (ImageInfo ii in this._listImageInfo)
            {
                if (ii.name == imgn) { return ii; }
            }
            return null;
        }
        /// <summary>
        /// Computes the CRC16 over everything after the header and compares it with the two bytes
        /// at offset 0x0E of the buffer, read in BitConverter byte order. On a match it returns the
        /// bytes after the header; on a mismatch it throws.
        /// </summary>
        static byte[] checkFullImageCRC(byte[] buf, int iStept)
        {
            byte[] dataBin = new byte[buf.Length - iStept];
            Array.Copy(buf, iStept, dataBin, 0, dataBin.Length);
            UInt16 crc = Crc16.ComputeCRC16(dataBin);
            byte[] real_CRC = new byte[2];
            Array.Copy(buf, 0x0E, real_CRC, 0, real_CRC.Length);
            UInt16 img_CRC = (ushort)BitConverter.ToInt16(real_CRC.ToArray(), 0);
            if (crc != img_CRC)
            {
                throw new Exception("CRC Error");
            }
            return dataBin;
        }

        /// <summary>
        /// Peeks at the first four bytes and rewinds; a buffer shorter than four bytes makes
        /// ReadUInt32 throw. With a code or AWDC signature, an AP table whose UUID is TABL takes
        /// the AP_Element_Table path, and data is replaced by the table's own serialization. MCU
        /// and AP signatures are read as cascades and other code signatures as a single code image.
        /// A data signature goes to fetchImageData. Anything else returns null.
        /// </summary>
        public ImageInfo getImage(byte[] data)
        {
            ImageInfo ii = new ImageInfo();
            ii.data = data;
            List<byte> code_data = new List<byte>();
            code_data.AddRange(data);
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            UInt32 img_sig_longvalue = br.ReadUInt32();
            br.BaseStream.Position = 0;

            if (img_sig_longvalue == BitConverter.ToUInt32(ImageSignature.IMAGE_CODE, 0) ||
                img_sig_longvalue == BitConverter.ToUInt32(ImageSignature.IMAGE_AWDC, 0))
            {
                fs_code_image_header_t header = fs_code_image_header_t.read(br, true);
                br.BaseStream.Position = 0;
                if (header.getUUID().Equals(AP_Element_Table.UUID_Name.TABL.ToString()))
                {
                    if (header._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Code, 0)
                        || header._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter, 0)
                        )
                    {
                        AP_Element_Table aet = new AP_Element_Table(br, false);
                        fillImageInfo(ii, aet.getHeaderList());
                        ii.data = aet.toImageData().ToArray();
                        return ii;
                    }
                }
                if (header._image_signature == BitConverter.ToUInt16(ImageSignature.MCU_Code, 0) ||
                    header._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Code, 0) ||
                    header._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter, 0)
                    )
                {
                    fetchCascade(ii, br, true);
                }
                else
                {
                    fetchCode(ii, br, code_data);
                }
                return ii;
            }
            else if (img_sig_longvalue == BitConverter.ToUInt32(ImageSignature.IMAGE_DATA, 0))
            {
                fetchImageData(ii, br, code_data);
                return ii;
            }
            return null;
        }
        /// <summary>
        /// Fills the entry from the single code header. data becomes the array that
        /// ImageStruct.computeCRC_IMG_CODE returns for the whole buffer, and that array is also
        /// attached to the header. For PRJ values 2 to 4, the header image length must be a
        /// multiple of 4. The optional data of customer and MP images is replaced by the device
        /// name and side, or by the BD address text.
        /// </summary>
        private void fetchCode(ImageInfo ii, BinaryReader br, List<byte> listBuf)
        {
            fs_code_image_header_t header = fs_code_image_header_t.read(br, true);
            ii.image_version = header.ToVersionString();
            ii.image_signature = BitConverter.GetBytes(header._image_signature);
            ii.format_version = header._version;
            ii.optional_data = header.optional_data;
            ii.customer_version = header.customer_version;
            ii.name = ImageSignature.getImageName(header._image_signature);
            ii.is_code_format = true;
            ii._code_image_header = header;
            ii.crc_str = header.toCrcStr();
            try
            {
                ii.data = ImageStruct.computeCRC_IMG_CODE(listBuf, false, false).ToArray();
                header.image_data = ii.data;
            }
            catch (Exception e)
            {
                throw e;
            }
            if (ii._code_image_header._image_version_PRJ == 2 ||
                ii._code_image_header._image_version_PRJ == 3 ||
                ii._code_image_header._image_version_PRJ == 4
                )
            {
                if (ii._code_image_header._image_length % 4 != 0)
                {
                    throw new Exception("image_length must be divisible by 4, " + ii.name +
                        " image_length=" + ii._code_image_header._image_length);
                }
            }
            if (ii.name == FileSystemTable.ImageName.CUST_DEFAULT)
            {
                string lr = Cust_Image.getDeviceLR(ii.data);
                string dn = Cust_Image.getDeviceName(ii.data);
                ii.optional_data = dn + (lr.Length > 0 ? " (" + lr + ")" : "");
            }
            else if (ii.name == FileSystemTable.ImageName.MP_DATA)
            {
                MP_Struct mp = new MP_Struct(ii.data);
                ii.optional_data = Utils.getBdAddrText(mp._bd_addr);
            }
            else if (ii.name == FileSystemTable.ImageName.DSP_PARAM)
            {
                // The reader sits just after the header read above, so this byte is the first one
                // following the DSP_PARAM header.
                _dsp_tbl_version = br.ReadByte();
            }
        }

        /// <summary>
        /// Convenience form that parses a standalone buffer as a cascade and attaches each
        /// segment's bytes to its header.
        /// </summary>
        internal static ImageInfo fetchCascade(byte[] data)
        {
            ImageInfo ii = new ImageInfo();

            using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
            {
                fetchCascade(ii, br, true);
            }
            return ii;
        }

        /// <summary>
        /// Reads segments until the stream ends or a header no longer parses, peeking each header
        /// and rewinding to its start. Each segment spans size plus offset plus length bytes and is
        /// padded up to a multiple of 16. For example, 64 + 0 + 500 = 564 leaves 4 over, so 12
        /// padding bytes are read, giving 576. Zero segments throws "image_not_found".
        /// </summary>
        internal static void fetchCascade(ImageInfo ii, BinaryReader br, bool attach_image_data = false)
        {
            List<fs_code_image_header_t> list_h = new List<fs_code_image_header_t>();
            List<byte> list_data = new List<byte>();
            do
            {
                fs_code_image_header_t h;
                try
                {
                    long old_pos = br.BaseStream.Position;
                    h = fs_code_image_header_t.read(br, true);
                    br.BaseStream.Position = old_pos;
                }
                catch (Exception)
                {
                    break;
                }
                uint cascade_length = h._size + h._image_offset + h._image_length;
                byte[] my_bin = br.ReadBytes((int)cascade_length);
                byte[] fill_up_bin = new byte[0];
                if (cascade_length % 16 > 0)
                {
                    uint fill_up_length = 16 - (cascade_length % 16);
                    fill_up_bin = br.ReadBytes((int)fill_up_length);
                }
                List<byte> mylist = new List<byte>();
                mylist.AddRange(my_bin);
                // The return value is not used here; the call runs on a separate copy, so my_bin
                // itself is not altered.
                ImageStruct.computeCRC_IMG_CODE(mylist, false, false);
                list_h.Add(h);
                list_data.AddRange(my_bin);
                list_data.AddRange(fill_up_bin);
                if (attach_image_data)
                {
                    List<byte> h_data = new List<byte>();
                    h_data.AddRange(my_bin);
                    h_data.AddRange(fill_up_bin);
                    h.image_data = h_data.ToArray();
                }
            } while (br.BaseStream.Position != br.BaseStream.Length);

            if (list_h.Count == 0) { throw new Exception("image_not_found"); }
            ii.data = list_data.ToArray();
            fillImageInfo(ii, list_h);
        }

        /// <summary>
        /// An embedded code header is delegated to the code-header overload, with the entry marked
        /// as code format. Otherwise the fields come from the data header, with customer version 0
        /// and empty optional data. crc_str is assigned last, so the data header's CRC text
        /// replaces the code header's.
        /// </summary>
        public static void fillImageInfo(ImageInfo ii, img_header_data_t header)
        {
            ii._img_header_data_t = header;
            if (header.code_header != null)
            {
                fillImageInfo(ii, header.code_header);
                ii._code_image_header = header.code_header;
                ii.is_code_format = true;
            }
            else
            {
                ii.image_version = header.ToVersionString();
                ii.name = ImageSignature.getImageName(header.image_signature);
                ii.image_signature = BitConverter.GetBytes(header.image_signature);
                ii.format_version = header.format_version;
                ii.customer_version = 0;
                ii.optional_data = "";
                ii.is_code_format = false;
            }
            ii.crc_str = header.toCrcStr();
        }

        /// <summary>
        /// Copies version, name, signature, format, customer version and optional data from one
        /// code header, and marks the entry as code format.
        /// </summary>
        public static void fillImageInfo(ImageInfo ii, fs_code_image_header_t header)
        {
            ii.image_version = header.ToVersionString();
            ii.name = ImageSignature.getImageName(header._image_signature);
            ii.image_signature = BitConverter.GetBytes(header._image_signature);
            ii.format_version = header._version;
            ii.customer_version = header.customer_version;
            ii.optional_data = header.optional_data;
            ii.is_code_format = true;
            ii._code_image_header = header;
            ii.crc_str = header.toCrcStr();
        }

        /// <summary>
        /// Stores the cascade and joins the segment CRC strings with underscores. MCU cascades take
        /// their fields from the last header. AP cascades take them from the first header, are
        /// named AP_Code or AP_Parameter, and get a data header wrapping it. A single segment with
        /// an unknown UUID keeps its own optional data, with the UUID list appended unless the UUID
        /// is NORMAL, patch or patchxip. Other signatures leave the name and version fields as they
        /// were.
        /// </summary>
        public static void fillImageInfo(ImageInfo ii, List<fs_code_image_header_t> list_h)
        {
            if (list_h.Count == 0) { throw new Exception("no_image_found"); }
            ii._cascade_code_image_header = list_h.ToArray();
            ii.crc_str = "";
            foreach (fs_code_image_header_t h in list_h)
            {
                if (ii.crc_str.Length > 0) { ii.crc_str += "_"; }
                ii.crc_str += h.toCrcStr();
            }
            if (list_h[0]._image_signature == BitConverter.ToUInt16(ImageSignature.MCU_Code, 0))
            {
                fs_code_image_header_t h = list_h[list_h.Count - 1];
                ii.image_version = h.ToVersionString();
                ii.name = FileSystemTable.ImageName.MCU_CODE;
                ii.image_signature = BitConverter.GetBytes(h._image_signature);
                ii.format_version = h._version;
                ii.customer_version = h.customer_version;
                ii.optional_data = h.optional_data;
                ii.is_code_format = true;
                ii._code_image_header = h;
            }
            else if (list_h[0]._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Code, 0)
                || list_h[0]._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter, 0)
                )
            {
                fs_code_image_header_t h = list_h[0];
                ii.image_version = h.ToVersionString();
                ii.name = FileSystemTable.ImageName.AP_Code;
                ii.image_signature = BitConverter.GetBytes(h._image_signature);
                ii.format_version = h._version;
                ii.customer_version = h.customer_version;
                ii.is_code_format = true;
                ii._code_image_header = h;

                ii._img_header_data_t = new img_header_data_t();
                ii._img_header_data_t.code_header = h;

                if (list_h.Count == 1 && AP_Element_Table.getUUID(h.getUUID()) == AP_Element_Table.UUID_Name.Unknown)
                {
                    ii.optional_data = h.optional_data;
                    if (!h.getUUID().Equals("NORMAL")
                        && !h.getUUID().Equals("patch")
                        && !h.getUUID().Equals("patchxip"))
                    {
                        ii.optional_data += ii.get_UUID_No();
                    }
                }
                else
                {
                    ii.optional_data = ii.get_UUID_No();
                }
                if (h._image_signature == BitConverter.ToUInt16(ImageSignature.AP_Parameter, 0))
                {
                    ii.name = FileSystemTable.ImageName.AP_Parameter;
                }
            }
        }

        /// <summary>
        /// Reads the data header and checks the CRC over the whole buffer, throwing "Read CRC
        /// Error" on failure. data is then cut to header length plus image_length from the start,
        /// which drops any trailing bytes of a table slot. Customer and MP images get the same
        /// optional data text as in fetchCode.
        /// </summary>
        void fetchImageData(ImageInfo ii, BinaryReader br, List<byte> listBuf)
        {
            img_header_data_t header = img_header_data_t.read(br);
            ii.image_version = header.ToVersionString();
            ii.image_signature = BitConverter.GetBytes(header.image_signature);
            if (!ImageStruct.computeCRC_IMG_DATA(listBuf, false, false, null))
            {
                throw new Exception("Read CRC Error");
            }
            ii.name = ImageSignature.getImageName(header.image_signature);
            ii.format_version = header.format_version;
            ii._img_header_data_t = header;
            ii.crc_str = header.toCrcStr();

            br.BaseStream.Position = 0;
            ii.data = br.ReadBytes((int)(header.image_length + header.HeaderLength));
            if (ii.name == FileSystemTable.ImageName.CUST_DEFAULT)
            {
                string lr = Cust_Image.getDeviceLR(ii.data);
                string dn = Cust_Image.getDeviceName(ii.data);
                ii.optional_data = dn + (lr.Length > 0 ? " (" + lr + ")" : "");
            }
            else if (ii.name == FileSystemTable.ImageName.MP_DATA)
            {
                MP_Struct mp = new MP_Struct(ii.data);
                ii.optional_data = Utils.getBdAddrText(mp._bd_addr);
            }
        }
    }
}
