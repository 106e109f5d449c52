/*
 * Finds and loads the encrypted, compressed configuration payloads that match a firmware image:
 * customer data XML, DSP parameter tables, efuse JSON and the mapping XML. All of them sit under a
 * DB folder tree rooted at _output_base, and every payload is read through Utils.unzipDecrypt. A
 * lookup tries the local file first, then for some versions a download attempt followed by a
 * second existence check, then a nearest-version or fixed fallback file. Customer and DSP results
 * are kept in two static dictionaries until clearCache runs, so later changes on disk do not reach
 * keys already cached. checkFolderExist must have created the folders before the searches that
 * list them; empty_config_folder removes the config tree and the mapping file but leaves the
 * caches intact.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using WeldaRex.mmi_db;
using WeldaRex.enum_struct;

namespace WeldaRex.mmi_excel2xml
{
    public class FullImageFindXML
    {
        /// <summary>
        /// Encrypted mapping file expected directly in output_dir. finding throws if it is missing,
        /// and get_last_time_stamp returns an empty string.
        /// </summary>
        public const String _mapping_filename_enc = "mapping_info.xml.enc";
        public const String _mapping_filename = "mapping_info.xml";
        public const String _product_info_filename_enc = "product_info.xml.enc";
        public static string BASE_DIR = @"D:\mmi_folder";
        /// <summary>
        /// Where the HTTP downloads fetch the MMI_DB_*.zip packages from; the code names no server,
        /// so this points at this machine.
        /// </summary>
        public static string MMI_UPDATE_URL = "http://127.0.0.1/MMIUpdate/";

        /// <summary>
        /// Root for every output_dir* path below. Because each property concatenates on every read,
        /// assigning a new value here retargets all of them at once. It starts as the process
        /// working directory when the class is first used.
        /// </summary>
        public static string _output_base = Environment.CurrentDirectory;
        public static string output_dir {
            get { return _output_base + @"\DB\" ; }
        }
        public static string output_dir_config {
            get { return _output_base + @"\DB\config\"; }
        }
        public static string output_dir_config_cust
        {
            get { return _output_base + @"\DB\config\cust\"; }
        }
        public static string output_dir_config_dsp
        {
            get { return _output_base + @"\DB\config\dsp\"; }
        }
        public static string output_dir_config_vp_event
        {
            get { return _output_base + @"\DB\config\vp_event\"; }
        }
        /// <summary>
        /// This folder and output_dir_config_src are not created by checkFolderExist, unlike the
        /// other DB folders.
        /// </summary>
        public static string output_dir_config_not_used
        {
            get { return _output_base + @"\DB\config_not_used\"; }
        }
        public static string output_dir_config_src
        {
            get { return _output_base + @"\DB\config_src\"; }
        }
        public static string output_dir_images {
            get { return _output_base + @"\DB\images\"; }
        }
        public static bool IS_OUTPUT_SRC = false;

        //for cache
        private static Dictionary<string, string> _dicCustXML = new Dictionary<string, string>();
        /// <summary>
        /// Caches the DSP parameter CSV text per table version. The customer cache above holds
        /// decrypted content keyed either by a full file path or by a "version,sub" string, so both
        /// customer overloads share one dictionary.
        /// </summary>
        private static Dictionary<byte, string> _dicDspXML = new Dictionary<byte, string>();

        /// <summary>
        /// Drops both caches so the next lookups reread and decrypt from disk. Without this,
        /// content cached before a download or folder wipe keeps being returned.
        /// </summary>
        public static void clearCache()
        {
            _dicCustXML.Clear();
            _dicDspXML.Clear();
        }

        /// <summary>
        /// A missing base folder is an error rather than something to create, because the whole
        /// tree hangs off it. Only the DB subfolders are created, and the Exists checks skip
        /// folders already present.
        /// </summary>
        public static void checkFolderExist()
        {
            if (!Directory.Exists(_output_base))
                throw new Exception("folder_not_exist=" + _output_base);

            //建立需要的目錄
            if (!Directory.Exists(output_dir))
                Directory.CreateDirectory(output_dir);
            if (!Directory.Exists(output_dir_config))
                Directory.CreateDirectory(output_dir_config);
            if (!Directory.Exists(output_dir_config_cust))
                Directory.CreateDirectory(output_dir_config_cust);
            if (!Directory.Exists(output_dir_config_dsp))
                Directory.CreateDirectory(output_dir_config_dsp);
            if (!Directory.Exists(output_dir_config_vp_event))
                Directory.CreateDirectory(output_dir_config_vp_event);
            if (!Directory.Exists(output_dir_images))
                Directory.CreateDirectory(output_dir_images);
        }

        public static string findXML_cust_data(string image_version)
        {
            // toCodeVersion yields six parts that are copied into the header by index in this
            // order: PRJ, MAIN, SUB, HWAIF, CT_DATA, RESOURCE.
            var tv = WeldaRex.enum_struct.VersionCheckUtil.toCodeVersion(image_version);
            fs_code_image_header_t header = new fs_code_image_header_t()
            {
                _image_version_PRJ = tv[0],
                _image_version_MAIN = tv[1],
                _image_version_SUB = tv[2],
                _image_version_HWAIF = tv[3],
                _image_version_CT_DATA = tv[4],
                _image_version_RESOURCE = tv[5]
            };
            return findXML_cust_data(header);
        }

        //cache ver
        public static string findXML_cust_data(fs_code_image_header_t header)
        {
            // Example: PRJ 3, MAIN 13, SUB 30, HWAIF 0, CT_DATA 8, RESOURCE 9 gives
            // CUST_3_13_30_0_8_9.xml.enc.
            String file_name_pure = "CUST_" + header._image_version_PRJ + "_" +
                                              header._image_version_MAIN + "_" +
                                              header._image_version_SUB + "_" +
                                              header._image_version_HWAIF + "_" +
                                              header._image_version_CT_DATA + "_" +
                                              header._image_version_RESOURCE + ".xml.enc";
            var file_name = output_dir_config_cust + file_name_pure;
            // A cache hit skips disk access, download and decryption. The key is the full path, so
            // the same version under another _output_base is cached separately.
            if (_dicCustXML.ContainsKey(file_name))
                return _dicCustXML[file_name];

            //嘗試下載
            if (!File.Exists(file_name))
            {
                // PRJ 1 with MAIN 3 never downloads. It takes the highest-numbered local CUST file
                // with the same PRJ and MAIN, and only if there is none does it fall back to the
                // bundled CUST_V312 under the config folder.
                if (header._image_version_PRJ == 1 && header._image_version_MAIN == 3)
                {
                    //使用本地最新的 CUST，找不到則使用 CUST_V312
                    file_name = find_latest_cust_xml(header._image_version_PRJ, header._image_version_MAIN);
                    if (file_name == null)
                    {
                        file_name = @"config\CUST_V312.xml.enc";
                        file_name = output_dir + file_name;
                    }
                }
                else
                {
                    // The download objects are created only for what their constructors do. When
                    // IS_RD_VERSION is set, DownloadCustXML is tried first with HTTP as the
                    // fallback; otherwise HTTP is tried once. Errors are only logged, so the
                    // lookup carries on with whatever is on disk.
                    try
                    {
                        if (WeldaRex.ota_rd.ConnectManager.IS_RD_VERSION)
                            new DownloadCustXML(false);
                        else
                            new mmi_db.DownloadCustXMLHTTP();
                    }
                    catch (Exception ex)
                    {
                        LogBinMsg.getLog().writeError(ex);
                        try
                        {
                            if (WeldaRex.ota_rd.ConnectManager.IS_RD_VERSION)
                                new mmi_db.DownloadCustXMLHTTP();
                        }
                        catch (Exception exx)
                        {
                            LogBinMsg.getLog().writeError(exx);
                        }
                    }

                    // If the exact file is still missing, the closest local version is decrypted
                    // and cached under the missing exact path. Later calls for this version then
                    // hit the cache instead of downloading again.
                    if (!File.Exists(file_name))
                    {
                        var file_name_near = find_near_cust_xml(header.ToVersionString());
                        if (file_name_near != null)
                        {
                            LogBinMsg.getLog().log("fn_near=" + file_name_near);
                            _dicCustXML[file_name] = Utils.unzipDecrypt(file_name_near);
                            return _dicCustXML[file_name];
                        }
                    }
                }
            }

            // Reached when the exact file exists, when the PRJ 1 / MAIN 3 branch chose a
            // substitute, or when no near match was found after the download attempt.
            String content = Utils.unzipDecrypt(file_name);
            _dicCustXML[file_name] = content;
            return content;
        }

        //if can not find the package on local, using the closest version instead
        public static string find_near_cust_xml(string image_version)
        {
            // Only files sharing the first two version parts are candidates.
            var tv = WeldaRex.enum_struct.VersionCheckUtil.getCodeVersion(image_version);
            var files = Directory.GetFiles(
                output_dir_config_cust,
                "CUST_" + tv[0] + "_" + tv[1] + "_*.xml.enc");
            if (files == null || files.Length == 0)
                return null;

            //尋找最佳匹配檔案
            var ver = Utils.imageVersion2Long(image_version);
            long min_diff = long.MaxValue;
            String fn_result = null;
            foreach (var fn in files)
            {
                var fi = new FileInfo(fn); //CUST_3_13_30_0_8_9.xml.enc
                var fn_half = fi.Name;
                fn_half = fn_half.Replace("CUST_", "");
                fn_half = fn_half.Replace(".xml.enc", "");
                var toks = fn_half.Split(new char[] { '_' });
                // Names that do not split into exactly six parts are ignored.
                if (toks.Length != 6)
                    continue;

                var dif = (long)(ver - Utils.imageVersion2Long(fn_half.Replace("_", ".")));
                // An exact match ends the search at once. Otherwise the smallest absolute
                // difference wins, and on a tie the file listed first by GetFiles is kept because
                // the comparison is strict.
                if (dif == 0)
                {
                    fn_result = fn;
                    break;
                }
                else
                {
                    if (Math.Abs(dif) < min_diff)
                    {
                        fn_result = fn;
                        min_diff = Math.Abs(dif);
                    }
                }
            }
            // Null when no file matched the pattern or none had six parts.
            return fn_result;
        }

        //find the latest local package with the same PRJ & MAIN version
        private static string find_latest_cust_xml(int image_version_PRJ, int image_version_MAIN)
        {
            var files = Directory.GetFiles(
                output_dir_config_cust,
                "CUST_" + image_version_PRJ + "_" + image_version_MAIN + "_*.xml.enc");
            if (files == null || files.Length == 0)
                return null;

            //過濾並進行修正
            List<KeyValuePair<string, string>> listHelper = new List<KeyValuePair<string,string>>();
            foreach (var fn in files)
            {
                var fi = new FileInfo(fn); //CUST_3_13_30_0_8_9.xml.enc
                var fn_half = fi.Name;
                fn_half = fn_half.Replace("CUST_", "");
                fn_half = fn_half.Replace(".xml.enc", "");
                var toks = fn_half.Split(new char[]{'_'});
                if (toks.Length != 6)
                    continue;

                // Each part is left-padded to three digits so that string order follows numeric
                // order. For example, 3_13_30_0_8_9 becomes 003_013_030_000_008_009, which sorts
                // above 003_013_009_..., whereas the raw text would put "9" above "30".
                fn_half = "";
                foreach (var tok in toks)
	            {
                    if (fn_half.Length > 0)
                        fn_half += "_";
                    fn_half += tok.PadLeft(3, '0');
	            }
                var kvp = new KeyValuePair<string, string>(fn_half, fn);
                listHelper.Add(kvp);
            }

            // Sorting descending by the padded key puts the highest version at index 0. The Count
            // check covers the case where every file was skipped.
            listHelper.Sort((x, y) => { return y.Key.CompareTo(x.Key); });
            if (listHelper.Count > 0)
                return listHelper[0].Value;
            return null;
        }

        /// <summary>
        /// Picks a bundled CUST file from the customer version pair without any download, and
        /// caches it under the "version,sub" key. Examples: version 3 with sub 15 gives CUST_V312,
        /// version 5 with sub 10 gives CUST_V8, and version 5 with sub 4 keeps the CUST_V6 default.
        /// </summary>
        public static string findXML_cust_data(byte cust_verion, byte cust_sub_version)
        {
            String k = cust_verion + "," + cust_sub_version;
            if (_dicCustXML.ContainsKey(k))
                return _dicCustXML[k];

            var file_name = @"config\CUST_V6.xml.enc";

            //舊
            if (cust_verion == 3)
            {
                file_name = @"config\CUST_V30.xml.enc";
                // Checks run from the highest threshold down, so each sub-version lands in the
                // largest matching bracket. Under version 3, sub values 2 to 11 keep CUST_V30.
                if (cust_sub_version >= 20)
                    file_name = @"config\CUST_V320.xml.enc";
                else if (cust_sub_version >= 12)
                    file_name = @"config\CUST_V312.xml.enc";
                else if (cust_sub_version == 0)
                    file_name = @"config\CUST_V30.xml.enc";
                else if (cust_sub_version == 1)
                    file_name = @"config\CUST_V31.xml.enc";
            }
            //新
            else
            {
                if (cust_sub_version >= 23)
                    file_name = @"config\CUST_V23.xml.enc";
                else if (cust_sub_version >= 14)
                    file_name = @"config\CUST_V14.xml.enc";
                else if (cust_sub_version >= 12)
                    file_name = @"config\CUST_V12.xml.enc";
                else if (cust_sub_version > 6)
                    file_name = @"config\CUST_V8.xml.enc";
            }

            var content = Utils.unzipDecrypt(output_dir + file_name);
            _dicCustXML[k] = content;
            return content;
        }


        /// <summary>
        /// Returns DSP parameter data as CSV text for a table version, cached per version. A
        /// present XML file is converted with toAudioTuningCsv; without it, table versions up to 9
        /// use bundled offset CSV files.
        /// </summary>
        public static string findCSV_dsp_param(byte TblVer)
        {
            if (_dicDspXML.ContainsKey(TblVer))
                return _dicDspXML[TblVer];

            string file_name = mmi_db.DB2StructUtil.getDspParamXmlFilename(TblVer);
            String content;

            if (!System.IO.File.Exists(file_name))
            {
                // Only table versions 32 and above trigger a download, and the XML path is checked
                // again afterwards. Unlike the CUST lookup, the HTTP download is tried as a
                // fallback whatever IS_RD_VERSION says.
                if (TblVer >= 32)
                {
                    //沒有 DSP_PARAM，嘗試下載
                    try
                    {
                        new mmi_db.DownloadDspParam(false);
                    }
                    catch (Exception ex)
                    {
                        LogBinMsg.getLog().writeError(ex);
                        try
                        {
                            new mmi_db.DownloadDspParamHTTP();
                        }
                        catch (Exception exx)
                        {
                            LogBinMsg.getLog().writeError(exx);
                        }
                    }
                }
            }

            if (System.IO.File.Exists(file_name))
            {
                //如果有, 直接進行 xml 載入
                var _dspParam = new mmi_mapping.MMI_XML_Reader(
                    Utils.unzipDecrypt(file_name))._MMI_Mapping;
                content = _dspParam.toAudioTuningCsv();
            }
            else
            {
                // Fallback by table version: 0 to 5 share the version 5 file and 6 to 9 each have
                // their own. Anything else throws, for example 20, or 40 when its download left no
                // XML.
                if (TblVer <= 5)
                    file_name = output_dir_config + "dsp_params_offset_5.csv.enc";
                else if (TblVer == 6)
                    file_name = output_dir_config + "dsp_params_offset_6.csv.enc";
                else if (TblVer == 7)
                    file_name = output_dir_config + "dsp_params_offset_7.csv.enc";
                else if (TblVer == 8)
                    file_name = output_dir_config + "dsp_params_offset_8.csv.enc";
                else if (TblVer == 9)
                    file_name = output_dir_config + "dsp_params_offset_9.csv.enc";
                else
                    throw new Exception("unknown DSP_PARAM TblVer : " + TblVer);
                content = Utils.unzipDecrypt(file_name);

            }
            // Only successful results are cached. A thrown exception leaves no entry, so the next
            // call retries the download.
            _dicDspXML[TblVer] = content;
            return content;

        }

        /// <summary>
        /// Selects one of five embedded efuse tables. The two exact chip ids are checked before the
        /// family tests, so they take precedence if a family test would also accept them. Any other
        /// id throws with the id in hexadecimal.
        /// </summary>
        public static string findJSON_efuse(UInt32 chip_id)
        {
            if (chip_id == WeldaRex.enum_struct.VersionCheckUtil.CHIP_ID_VERSION_C)
                return Utils.unzipDecrypt(Properties.Resources.efuse_table_pir843b_json);
            if (chip_id == WeldaRex.enum_struct.VersionCheckUtil.CHIP_ID_VERSION_G)
                return Utils.unzipDecrypt(Properties.Resources.efuse_table_pru267g01_json);

            if (WeldaRex.enum_struct.VersionCheckUtil.is279(chip_id))
                return Utils.unzipDecrypt(Properties.Resources.efuse_table_pru279c01_json);
            if (WeldaRex.enum_struct.VersionCheckUtil.is281(chip_id))
                return Utils.unzipDecrypt(Properties.Resources.efuse_table_pru281a01_json);
            if (WeldaRex.enum_struct.VersionCheckUtil.is327(chip_id))
                return Utils.unzipDecrypt(Properties.Resources.efuse_table_pru327a01_json);

            throw new Exception("unknow IC ID : 0x" + chip_id.ToString("X"));
        }

        /// <summary>
        /// Looks up the mapping XML by PA, ECO and the three code version strings under a fixed
        /// project id constant, and returns only the XML text.
        /// </summary>
        public static String findXML(byte pa, byte eco, string mcu_version_info, string dsp_version_info, string dha_version_info)
        {
            var mi = new ImageXmlMapping.MappingItem()
            {
                project_id = mmi_db.dao.C_PROJECT.project_id_267g.ToString(),
                PA = pa,
                ECO = eco,
                mcu_version_info = mcu_version_info,
                dsp_version_info = dsp_version_info,
                dha_version_info = dha_version_info
            };

            return finding(mi).xml;
        }

        /// <summary>
        /// Two-stage lookup. The first stage matches on the CUST_DEFAULT and DSP_PARAM image
        /// versions; any failure there, including a missing image or no mapping hit, switches to
        /// matching on code versions plus commit info.
        /// </summary>
        public static ImageXmlMapping.MappingItem findXML(WeldaRex.ota_rd.ReadImageFile rif)
        {
            var mi = new ImageXmlMapping.MappingItem();
            mi.project_id = rif.Project_ID.ToString();
            mi.PA = rif.PA;
            mi.ECO = rif.ECO;
            mi.dsp_tbl_version = rif.DSP_Tbl_Version;

            try
            {

                var img_cust = rif.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
                var img_dsp = rif.getImageInfo(FileSystemTable.ImageName.DSP_PARAM);
                if (img_cust == null)
                    throw new Exception("CUST_DEFAULT not found");
                if (img_dsp == null)
                    throw new Exception("DSP_PARAM not found");

                mi.cust_data_version = img_cust.image_version;
                mi.dsp_param_version = img_dsp.image_version;

                return finding(mi);
            }
            catch (Exception ex)
            {
                Console.WriteLine("findXML_by_cust_dsp_param_fail=" + ex.Message);
                Console.WriteLine(ex.StackTrace);

                //(alt)
                var img_mcu = rif.getImageInfo(FileSystemTable.ImageName.MCU_CODE);
                var img_dsp = rif.getImageInfo(FileSystemTable.ImageName.DSP_CODE);
                var img_dha = rif.getImageInfo(FileSystemTable.ImageName.DHA_CODE);
                if (img_mcu == null)
                    throw new Exception("MCU_CODE not found");
                if (img_dsp == null)
                    throw new Exception("DSP_CODE not found");

                // Each version string is the image version joined to the commit date and hash
                // taken from the image's optional data. A missing DHA image gives an empty string,
                // while missing MCU or DSP code throws.
                mi.mcu_version_info = img_mcu.image_version + "_" + fetch_commit_info(img_mcu.optional_data);
                mi.dsp_version_info = img_dsp.image_version + "_" + fetch_commit_info(img_dsp.optional_data);
                mi.dha_version_info = (img_dha == null) ? ""
                    : img_dha.image_version + "_" + fetch_commit_info(img_dha.optional_data);

                try
                {
                    return finding(mi);
                }
                catch (Exception)
                {
                    // If the second stage also fails, the caller receives the first-stage
                    // exception, not the second.
                    throw ex;
                }
            }
        }

        //全韌體映像檔
        public static string findXML(String full_image_fn)
        {
            // The whole image file is read into memory, and a header with PA and ECO both zero is
            // rejected before any lookup.
            var rif = new WeldaRex.ota_rd.ReadImageFile(System.IO.File.ReadAllBytes(full_image_fn), false);
            if (rif.PA == 0 && rif.ECO == 0)
                throw new Exception("PA & ECO not found");

            return findXML(rif).xml;
        }
        /// <summary>
        /// The mapping file is parsed again on every call, with no caching. When the matched entry
        /// carries no inline XML, its xml_filename is decrypted relative to output_dir.
        /// </summary>
        private static ImageXmlMapping.MappingItem finding(ImageXmlMapping.MappingItem mi)
        {
            var mapping_fn = _mapping_filename_enc;
            mapping_fn = output_dir + mapping_fn;
            if (!System.IO.File.Exists(mapping_fn))
                throw new Exception("mapping_info.xml.enc not found");

            var mapping = new ImageXmlMapping(mapping_fn);
            var mi_result = mapping.findXmlFilename(mi);
            if (mi_result.xml.Length == 0)
            {
                //讀檔
                var xml = Utils.unzipDecrypt(output_dir + mi_result.xml_filename);
                mi_result.xml = xml;
            }
            return mi_result;
        }

        /// <summary>
        /// Deletes the config tree recursively, including cust, dsp, vp_event and the bundled
        /// fallback files, plus the mapping file. The in-memory caches are not touched, and
        /// checkFolderExist must recreate the folders before the next download or lookup.
        /// </summary>
        public static void empty_config_folder()
        {
            if (Directory.Exists(output_dir_config))
                Directory.Delete(output_dir_config, true);

            if (File.Exists(output_dir + _mapping_filename_enc))
                File.Delete(output_dir + _mapping_filename_enc);
        }

        /// <summary>
        /// Returns the timestamp recorded in the mapping file, or an empty string when no mapping
        /// file is present.
        /// </summary>
        public static String get_last_time_stamp()
        {
            var mapping_fn = _mapping_filename_enc;
            mapping_fn = output_dir + mapping_fn;
            if (!System.IO.File.Exists(mapping_fn))
                return "";

            var mapping = new ImageXmlMapping(mapping_fn);
            return mapping.getLastTimestamp();
        }

        /// <summary>
        /// Builds the commit suffix from newline-separated key=value lines, keeping commit_date and
        /// commit_hash in the order they appear and ignoring other lines. Each line is trimmed, so
        /// CRLF endings and indentation do not matter. Example: "commit_hash=ab12\n commit_date=X"
        /// gives "ab12_X". Expects a non-null string.
        /// </summary>
        static public string fetch_commit_info(string optional_data)
        {
            var toks = optional_data.Split(new char[] { '\n' });
            StringBuilder sb = new StringBuilder();
            foreach (var tok_ in toks)
            {
                var tok = tok_.Trim();
                if (tok.StartsWith("commit_date="))
                {
                    if (sb.Length > 0) sb.Append("_");
                    sb.Append(tok.Substring("commit_date=".Length));
                }
                else if (tok.StartsWith("commit_hash="))
                {
                    if (sb.Length > 0) sb.Append("_");
                    sb.Append(tok.Substring("commit_hash=".Length));
                }
            }
            return sb.ToString();
        }
    }
}
