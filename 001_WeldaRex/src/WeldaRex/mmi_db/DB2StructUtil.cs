/*
 * Turns the database rows for one customer setting id into in-memory image objects, and builds the
 * paths of their encrypted XML files. getDspParamImage combines the item list from getDspParamList
 * with the stored DSP image bytes, then looks up the setting's project and fills in names and
 * enums through fillDspParamEnum. getCustImage does the same for the customer-default image
 * through DB2XML. isUpdateToDate compares a saved file's header with the database, and
 * DownloadCustXMLHTTP fetches a zip of customer XML files into the folder that
 * getCustDataXmlFilename points at.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using WeldaRex.audio_tuning;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;
using WeldaRex.mmi_mapping;
using WeldaRex.mmi_db.dao;
namespace WeldaRex.mmi_db
{
    public class DB2StructUtil
    {
        public const string CustDataFilePrefix = "CUST_";
        public const string DspParamFilePrefix = "DSP_PARAM_";
        public const string FilePostfix = ".xml.enc";


        /// <summary>
        /// Each row of the customer item query becomes one UI_Setting_Item, in query order; a
        /// DBNull column becomes an empty string through ToString.
        /// </summary>
        public static List<MMI_Excel2XML.UI_Setting_Item> getDspParamList(int ct_setting_id)
        {
            DataTable dt = MMI_SQL_Util.query_cust_item(ct_setting_id);
            List<MMI_Excel2XML.UI_Setting_Item> list = new List<MMI_Excel2XML.UI_Setting_Item>();
            foreach (DataRow row in dt.Rows)
            {
                MMI_Excel2XML.UI_Setting_Item ui = new MMI_Excel2XML.UI_Setting_Item();
                ui.type = row["data_type"].ToString();
                ui.name = row["name_"].ToString();
                ui.width = row["width"].ToString();
                ui.default_value = row["default_value"].ToString();
                ui.User_Value = row["user_value_l"].ToString();
                list.Add(ui);
            }
            return list;
        }
        public static DSP_Param_Image getDspParamImage(int ct_setting_id)
        {
           
            List<MMI_Excel2XML.UI_Setting_Item> list = getDspParamList(ct_setting_id);
            byte[] data = MMI_SQL_Util.query_image(ct_setting_id, FileSystemTable.ImageName.DSP_PARAM);
            DSP_Param_Image dpi = new DSP_Param_Image(list, data);
            dpi.ct_setting_id = ct_setting_id;

            // The project id comes from the setting row, so a missing row aborts here, after the
            // item list and image bytes have already been read.
            DataTable dt3 = MMI_SQL_Util.query_cust_setting(ct_setting_id);
            if (dt3.Rows.Count == 0)
            {
                throw new Exception("data_not_found, ct_setting_id=" + ct_setting_id.ToString());
            }
            int project_id = R_CUST_SETTING.toSetting(dt3.Rows[0]).project_id;

            Dictionary<string, System.Data.DataRow> dicCommon;
            // This value must equal the one used to build lookup keys in fillDspParamEnum, or no
            // common item will ever match.
            byte cust_id_dsp = 30;
            DataTable dt2 = MMI_SQL_Util.query_common_item(project_id, "" + cust_id_dsp);
            dicCommon = new Dictionary<string, DataRow>();
            foreach (DataRow tmp in dt2.Rows)
            {
                // Keys look like "name,cust_id"; when a name appears twice, the last row read is
                // kept.
                string key = tmp["name_"]?.ToString() + "," + tmp["cust_id"]?.ToString();
                dicCommon[key] = tmp;
            }

            fillDspParamEnum(dpi, dicCommon);
            return dpi;
        }

        /// <summary>
        /// Fills display name, description and enum for every parameter in two passes. The first
        /// pass uses the common-item rows. The second, for DSP-group parameters only, uses the
        /// AudioParamsOption table, whose enum and display name override the database values while
        /// the description stays from the database.
        /// </summary>
        public static void fillDspParamEnum(DSP_Param_Image dpi, Dictionary<string, DataRow> dicCommon)
        {
            AudioParamsOption apo = AudioParamsOption.getAudioParamsOption();
            foreach (List<AudioParams.DSP_param_witdh> list in dpi._listDsp)
            {
                foreach (AudioParams.DSP_param_witdh dpw in list)
                {
                    string key = dpw.name + "," + ((byte)30).ToString();
                    if (dicCommon != null && dicCommon.ContainsKey(key))
                    {
                        DataRow tmp = dicCommon[key];
                        dpw.display_name = tmp["display_name"].ToString();
                        dpw.display_description = tmp["display_description"].ToString();
                        dpw.enum_ = tmp["enum_"].ToString();
                    }
                    if (dpw.group == AudioParams.ParamGroupName.DSP)
                    {
                        // Enum.Parse throws ArgumentException when a DSP-group name is not a
                        // ParamName member, which stops the whole fill.
                        AudioParams.ParamName pn = (AudioParams.ParamName)Enum.Parse(typeof(AudioParams.ParamName), dpw.name);
                        if (apo.getDspParamAttr(pn) != null)
                        {
                            dpw.enum_ = apo.getDspParamAttr(pn).enum_;
                            dpw.display_name = apo.getDspParamAttr(pn).DisplayName;
                        }

                    }
                }

            }
        }

        public static Cust_Image getCustImage(int ct_setting_id)
        {
            // DB2XML supplies the struct list, project id and mapping for the setting; the image
            // bytes are fetched separately.
            DB2XML db = new DB2XML(ct_setting_id);
            byte[] data = MMI_SQL_Util.query_image(ct_setting_id, FileSystemTable.ImageName.CUST_DEFAULT);
            Cust_Image ci = new Cust_Image(db._listCs, data);
            ci.project_id = db.CustSetting.project_id;
            ci.ct_setting_id = ct_setting_id;
            ci._mm = db._mm;
            return ci;
        }
   


        /// <summary>
        /// 檢查是否需要更新
        /// </summary>
        public static bool isUpdateToDate(int ct_setting_id, string lm_time, string filename)
        {
            // Returns true only when the decrypted file's header carries both this setting id and
            // exactly this modification time string; a missing file, a failed decrypt or malformed
            // XML is logged and counts as not up to date.
            try
            {
                string xml = WeldaRex.Utils.unzipDecrypt(filename);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                XmlElement header = Utils.getSingleChild(doc.DocumentElement, "header");
                return header.GetAttribute("ct_setting_id").Equals(ct_setting_id.ToString())
                    && header.GetAttribute("date_time").Equals(lm_time);
            }
            catch (Exception ex)
            {
                LogBinMsg.getLog().writeError(ex);
            }
            return false;
        }
    

        public static string getCustDataXmlFilename(string image_version)
        {
            // Dots become underscores, so version "1.2.3" yields "CUST_1_2_3.xml.enc", which is
            // appended to the folder path with no separator added.
            image_version = image_version.Replace(".", "_");
            string filename = CustDataFilePrefix + image_version + FilePostfix;
            return FullImageFindXML.output_dir_config_cust + filename;
        }

        public static string getDspParamXmlFilename(byte dsp_tbl_version)
        {
            // The table version is written in uppercase hex without padding: 10 gives
            // "DSP_PARAM_A.xml.enc" and 5 gives "DSP_PARAM_5.xml.enc".
            return FullImageFindXML.output_dir_config_dsp + DspParamFilePrefix + dsp_tbl_version.ToString("X") + FilePostfix;
        }
    }

    public class DownloadCustXMLHTTP
    {
        public static string Filename = "MMI_DB_cust.zip";
        /// <summary>
        /// Downloads the zip into output_dir, extracts only entries ending in ".xml.enc" into the
        /// customer folder, then deletes the zip; a failure throws before the delete is reached.
        /// </summary>
        public DownloadCustXMLHTTP()
        {
            LogBinMsg.getLog().log("[DownloadCustXMLHTTP] start");
            string url = FullImageFindXML.MMI_UPDATE_URL + Filename;
            string filename = FullImageFindXML.output_dir + Filename;
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(url, filename);
            }
            string baseDir = FullImageFindXML.output_dir_config_cust;
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops the prefix check below from accepting a sibling folder,
            // e.g. base "cust" must not admit "cust2\a.xml.enc".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            using (ZipArchive archive = ZipFile.OpenRead(filename))
            {
                foreach (ZipArchiveEntry zae in archive.Entries)
                {
                    if (zae.FullName.EndsWith(".xml.enc", StringComparison.OrdinalIgnoreCase))
                    {
                        string dstName = Path.GetFullPath(Path.Combine(FullImageFindXML.output_dir_config_cust, zae.FullName));
                        // Entries whose resolved path leaves the base folder, such as
                        // "../x.xml.enc", are skipped.
                        if (!dstName.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // Files already present are kept, so a file of the same name in the zip
                        // never replaces them.
                        if (!File.Exists(dstName))
                        {
                            zae.ExtractToFile(dstName);
                        }
                    }
                }
            }
            File.Delete(filename);
            LogBinMsg.getLog().log("[DownloadCustXMLHTTP] end");
        }
    }
}
