/*
 * Regenerates the DSP parameter files from customer settings in the database and removes stale
 * ones, all inside the constructor. It reads the DP settings rows and keeps one file for each
 * distinct dsp_tbl_version. A file is rebuilt through downloading only when it is missing or
 * isUpdateToDate rejects it. downloading loads the full setting and its item list, toXML assembles
 * the header and DefineOut sections, and Utils.zipEntrypt writes the text. Afterwards unreferenced
 * DSP_PARAM_ files are deleted and, when requested, the folder is zipped for the server.
 */
using WeldaRex.mmi_excel2xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.mmi_db.dao;

namespace WeldaRex.mmi_db
{
    public class DownloadDspParam
    {
        /// <summary>
        /// Counts the files rebuilt in this run; it stays 0 when every file was current or no DP
        /// rows exist.
        /// </summary>
        public int UpdateCount=0;
        private LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// Taken from the first DP row only; it stays empty when the query returns no rows.
        /// </summary>
        public String lm_time = "";
        public  DownloadDspParam(Boolean is_to_server=false)
        {
            // 0. make dir
            if (!System.IO.Directory.Exists(FullImageFindXML.output_dir_config_dsp))
                System.IO.Directory.CreateDirectory(FullImageFindXML.output_dir_config_dsp);

            // 2. configSetting / dspList 
            System.Data.DataTable dt = MMI_SQL_Util.query_cust_setting("", "", "", "", true, dao.R_CUST_SETTING.SettingType.DP.ToString());
            // With no DP rows the constructor stops here, so neither the stale-file cleanup nor
            // the zip step runs.
            if (dt.Rows.Count == 0) { return; }

            lm_time = dt.Rows[0]["lm_time"].ToString();

            List<byte> byteList = new List<byte>();
            List<String> usedFilename = new List<string>();
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                int ct_setting_id = Convert.ToInt32(dr["ct_setting_id"].ToString());
                byte dsp_tbl_version = Utils.toByte(dr["dsp_tbl_version"].ToString());
                String lm_time = dr["lm_time"].ToString();

                // Only the first row seen for each dsp_tbl_version is processed, so the query's
                // row order decides which ct_setting_id supplies the file; rows with versions 3,
                // 3, 5 give two files.
                if (byteList.Contains(dsp_tbl_version))
                    continue;

                byteList.Add(dsp_tbl_version);

                // 1. check xml
                String filename = DB2StructUtil.getDspParamXmlFilename(dsp_tbl_version);
                Console.WriteLine("checking=" + filename);

                // Existence is checked first, so isUpdateToDate is only consulted for a file
                // already on disk.
                if (System.IO.File.Exists(filename) && DB2StructUtil.isUpdateToDate(ct_setting_id, lm_time, filename))
                {
                    Console.WriteLine("updateToDate=" + filename);
                    // Full paths are recorded so the cleanup loop can compare them exactly against
                    // FileInfo.FullName.
                    usedFilename.Add(new System.IO.FileInfo(filename).FullName);
                    continue; 
                }

                // 2. 重新產生
                this.downloading(ct_setting_id, filename);
                UpdateCount++;
                usedFilename.Add(new System.IO.FileInfo(filename).FullName);

            }
            #region 刪除多餘的檔案
            foreach (String fn in System.IO.Directory.GetFiles(FullImageFindXML.output_dir_config_dsp))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(fn);
                // Only DSP_PARAM_*.xml.enc files not produced or confirmed in this run are
                // removed; any other file in the folder is left alone.
                if (fileInfo.Name.StartsWith("DSP_PARAM_") && fileInfo.Name.EndsWith(".xml.enc")
                    && !usedFilename.Contains(fileInfo.FullName))
                {
                    System.IO.File.Delete(fn);
                }
            }
            #endregion
            //3. to zip
            if (is_to_server)
            {
                String zipfilepath = FullImageFindXML.BASE_DIR + @"\" + DownloadDspParamHTTP.Filename;
                // ZipFile.CreateFromDirectory throws if the target exists, so any earlier archive
                // is removed first; includeBaseDirectory false places the files at the archive
                // root.
                System.IO.File.Delete(zipfilepath);
                System.IO.Compression.ZipFile.CreateFromDirectory(
                    FullImageFindXML.output_dir_config_dsp, zipfilepath,
                    System.IO.Compression.CompressionLevel.Optimal, false);
            }

        }


        /// <summary>
        /// Rebuilds one file: it loads the setting row, throws with the id when the row is absent,
        /// then renders the setting header and its item list.
        /// </summary>
        void downloading(int ct_setting_id, String filename)
        {
            System.Data.DataTable dt_cust_setting = mmi_db.MMI_SQL_Util.query_cust_setting(ct_setting_id);
            if (dt_cust_setting.Rows.Count == 0)
                throw new Exception("data_not_found, ct_setting_id=" + ct_setting_id);

            R_CUST_SETTING rcs = mmi_db.dao.R_CUST_SETTING.toSetting(dt_cust_setting.Rows[0]);
            List<MMI_Excel2XML.UI_Setting_Item> list = DB2StructUtil.getDspParamList(ct_setting_id);
            string xml = toXML(rcs, list);
            Utils.zipEntrypt(filename, xml);
            Console.WriteLine("[xml_saved]" + filename);
        }

        /// <summary>
        /// Builds a ConfigSet document with one header element and a DefineData block holding the
        /// DSP section; values are inserted between single quotes as they are.
        /// </summary>
        String toXML(mmi_db.dao.R_CUST_SETTING rcs, List<MMI_Excel2XML.UI_Setting_Item> list)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(Environment.NewLine);
            sb.Append("<ConfigSet>").Append(Environment.NewLine);
            appendHeaderInfo(sb, rcs);
            sb.Append("<DefineData>").Append(Environment.NewLine);
            to_DefineOut_DSP(sb, list);
            sb.Append("</DefineData>").Append(Environment.NewLine);
            sb.Append("</ConfigSet>").Append(Environment.NewLine);

            return sb.ToString();
        }

        void appendHeaderInfo(StringBuilder sb, mmi_db.dao.R_CUST_SETTING rcs)
        {
            sb.Append("<header ");
            sb.Append("image_version_prj='" + rcs.image_version_prj + "' ");
            sb.Append("cust_version='" + rcs.cust_version + "' ");
            sb.Append("cust_sub_version='" + rcs.cust_sub_version + "' ");
            sb.Append("cust_sub2_version='" + rcs.cust_sub2_version + "' ");

            sb.Append("ct_setting_id='" + rcs.ct_setting_id + "' ");
            sb.Append("project_id='" + rcs.project_id + "' ");
            sb.Append("dsp_tbl_version='" + rcs.dsp_tbl_version + "' ");
            sb.Append("date_time='" + rcs.lm_time.ToString("yyyy-MM-dd_HH:mm:ss") + "' ");
            sb.Append(" />").Append(Environment.NewLine);
        }

        void to_DefineOut_DSP(StringBuilder sb, List<MMI_Excel2XML.UI_Setting_Item> list)
        {
            StringBuilder sb2 = new StringBuilder();
            foreach (MMI_Excel2XML.UI_Setting_Item item in list)
            {
                // Items lacking a type, name or width produce no OutList entry, while an empty
                // default value is still written.
                if (item.type.Length == 0 || item.name.Length == 0 || item.width.Length == 0) { continue; }
                String v = item.getDefaultVal();

                sb2.Append("<OutList Name='" + item.name + "' Type='" + item.type + "' Width='" + item.width + "' DefValue='" + v + "' />");
                sb2.Append(Environment.NewLine);
            }

            // The DSP section always carries ID 30 and is written even when no item qualifies,
            // giving an empty DefineOut.
            sb.Append("<DefineOut ID='30' Name='DSP' >").Append(Environment.NewLine);
            sb.Append(sb2);
            sb.Append("</DefineOut>").Append(Environment.NewLine);

        }

    }
}
