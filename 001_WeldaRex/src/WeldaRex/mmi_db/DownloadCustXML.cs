/*
 * Brings a local folder of encrypted customer XML files in line with the database's CT settings,
 * all inside the constructor. For each setting row, it derives a file name from image_version. An
 * existing file is decrypted and checked against the row's lm_time. A missing or stale file is
 * regenerated through DB2XML, and UpdateCount counts these. Unclaimed CUST_ files are then
 * deleted, the FullImageFindXML cache is cleared, and the folder is optionally zipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using WeldaRex.enum_struct;
using WeldaRex.mmi_excel2xml;
using System.IO;
using static WeldaRex.mmi_excel2xml.MMI_Excel2XML;
using WeldaRex.mmi_db.dao;
using System.IO.Compression;

namespace WeldaRex.mmi_db
{
    public class DownloadCustXML
    {
        /// <summary>
        /// Number of files regenerated in this run; 0 means every file was already current.
        /// </summary>
        public int UpdateCount = 0;

        LogBinMsg _log = LogBinMsg.getLog();

        /// <summary>
        /// lm_time of the first setting row returned, kept in its string form.
        /// </summary>
        public String lm_time = "";

        public DownloadCustXML(bool is_to_server=false)
        {
            if (!Directory.Exists(FullImageFindXML.output_dir_config_cust))
            {
                Directory.CreateDirectory(FullImageFindXML.output_dir_config_cust);
            }


            DataTable dt = MMI_SQL_Util.query_cust_setting("", "", "", "", true, 
                R_CUST_SETTING.SettingType.CT.ToString());

            if (dt.Rows.Count == 0)
            {
                throw new Exception("no_any_data");
            }

            lm_time = dt.Rows[0]["lm_time"].ToString();

            List<string> list_image_version = new List<string>();

            foreach (DataRow dr in dt.Rows)
            {
                int setting_id = Convert.ToInt32(dr["ct_setting_id"].ToString());

                String dr_lm_time = dr["lm_time"].ToString();
                string encFilename = DB2StructUtil.getCustDataXmlFilename(dr["image_version"].ToString());

                Console.WriteLine("checking=" + encFilename);
                if (File.Exists(encFilename))
                {
                    Utils.unzipDecrypt(encFilename);
                    if (DB2StructUtil.isUpdateToDate(setting_id, dr_lm_time, encFilename))
                    {
                        Console.WriteLine("updateToDate=" + encFilename);
                        list_image_version.Add(new FileInfo(encFilename).FullName);
                        continue;
                    }
                }
                downloading(setting_id, encFilename);
                UpdateCount++;
                list_image_version.Add(new FileInfo(encFilename).FullName);
            }
            // Deletes CUST_*_0.xml.enc files not produced or confirmed in this run. Matching uses
            // the full path in FileInfo's form, which is the same whichever way the folder path
            // was written.
            foreach (string s in Directory.GetFiles(FullImageFindXML.output_dir_config_cust))
            {
                FileInfo fi = new FileInfo(s);
                if (fi.Name.StartsWith("CUST_") && fi.Name.EndsWith("_0.xml.enc") && !list_image_version.Contains(fi.FullName))
                {
                    File.Delete(s);
                }
            }

            FullImageFindXML.clearCache();

            // The old zip is deleted first because ZipFile.CreateFromDirectory throws if the
            // destination exists; File.Delete does not throw for a missing file. Entries are
            // stored without the folder name.
            if (is_to_server)
            {
                String outDir = FullImageFindXML.BASE_DIR + "\\" + DownloadCustXMLHTTP.Filename;
                File.Delete(outDir);
                ZipFile.CreateFromDirectory(FullImageFindXML.output_dir_config_cust, outDir, CompressionLevel.Optimal, false);
            }
        }

        /// <summary>
        /// A DB2XML exception propagates out of the constructor's loop, stopping later rows and the
        /// cleanup.
        /// </summary>
        void downloading(int ct_setting_id, string filename)
        {
            DB2XML d2xml = new DB2XML(ct_setting_id);

            String strXml = d2xml.toXML();

            Utils.zipEntrypt(filename, strXml);

            Console.WriteLine("[xml_saved]" + filename);
        }
    }
}
