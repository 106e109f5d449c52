/*
 * Downloads a zip of DSP parameter files from the update URL, extracts its ".xml.enc" entries into
 * the DSP config directory and deletes the zip. A second class builds an XML document from product
 * rows and button-event enum items and passes it to Utils.zipEntrypt to write
 * "product_info.xml.enc". Both classes do all their work in their constructors, so creating an
 * instance runs the job.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Text;
using WeldaRex.mmi_excel2xml;

namespace WeldaRex.mmi_db
{
    public class DownloadDspParamHTTP
    {
        public static String Filename = "MMI_DB_dsp.zip";

        public DownloadDspParamHTTP()
        {
            LogBinMsg.getLog().log("[DownloadDspParamHTTP] start");
            // Paths are joined by plain concatenation, so MMI_UPDATE_URL and output_dir must
            // already end with a separator.
            String url_from = FullImageFindXML.MMI_UPDATE_URL + Filename;
            String url_to = FullImageFindXML.output_dir + Filename;

            using (System.Net.WebClient client = new System.Net.WebClient())
            { client.DownloadFile(url_from, url_to); }

            using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(url_to))
            {
                foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.FullName.EndsWith(".xml.enc", StringComparison.OrdinalIgnoreCase))
                    {
                        // GetFullPath resolves ".." segments, so an entry named "../a.xml.enc"
                        // points outside the config directory and fails the check below.
                        string destinationPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(FullImageFindXML.output_dir_config_dsp, entry.FullName));
                        if (!IsInsideDirectory(FullImageFindXML.output_dir_config_dsp, destinationPath))
                        {
                            continue;
                        }
                        // Existing files with the same name are overwritten.
                        entry.ExtractToFile(destinationPath, true);
                    }
                }
            }

            // The zip is deleted only if download and extraction did not throw.
            System.IO.File.Delete(url_to);
            LogBinMsg.getLog().log("[DownloadDspParamHTTP] end");
        }

        private static bool IsInsideDirectory(string baseDir, string fullPath)
        {
            // Combining with "." and taking the full path normalizes the base; a null base
            // resolves to the current directory.
            string root = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir ?? "", "."));
            // The trailing separator keeps a base of "C:\cfg" from matching "C:\cfg2\a.xml.enc".
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class DownloadProductInfo
    {
        public DownloadProductInfo()
        {
            string xml = db2XML();
            string zipFilename = FullImageFindXML.output_dir_config + "product_info.xml.enc";
            Utils.zipEntrypt(zipFilename, xml);
            Console.WriteLine("[xml_saved]" + zipFilename);
        }
        private string db2XML()
        {
            System.Data.DataTable dt = MMI_SQL_Util.query_part_no();

            String[] ROW_COL = "part_id,project_id,pa,eco,part_name,eco_name,package_type,flash_size,led_number,image_version_prj".Split(',');
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(Environment.NewLine);
            sb.Append("<data>").Append(Environment.NewLine);
            sb.Append("<product_infos>").Append(Environment.NewLine);
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                sb.Append("<product_info ");
                foreach (String col in ROW_COL)
                {
                    // Each listed column becomes a single-quoted attribute; SecurityElement.Escape
                    // also escapes apostrophes, so values cannot break the quoting.
                    sb.Append(" " + col + "='" + System.Security.SecurityElement.Escape(dr[col].ToString()) + "' ");
                }
                sb.Append(" />").Append(Environment.NewLine);
            }
            sb.Append("</product_infos>").Append(Environment.NewLine);

            // The button-event section sits after product_infos, inside the data root.
            sb.Append(ha_custom_button_event());

            sb.Append("</data>").Append(Environment.NewLine);
            return sb.ToString();
        }


        string ha_custom_button_event()
        {
            System.Data.DataTable dt = MMI_SQL_Util.query_enum_define_item("HA_button_event");

            StringBuilder sb = new StringBuilder();
            sb.Append("<ha_custom_button_event>").Append(Environment.NewLine);

            foreach (System.Data.DataRow dr in dt.Rows)
            {
                String value_data = dr["value_data"].ToString();
                // The key is written as uppercase hex with at least two digits: 10 gives "0x0A",
                // 300 gives "0x12C".
                String key_data = "0x" + Convert.ToInt32(dr["key_data"]).ToString("X").PadLeft(2, '0');

                // The key attribute holds value_data and the value attribute holds the hex
                // key_data.
                sb.Append("<enum key='" + value_data + "' value='" + key_data + "'  />").Append(Environment.NewLine);

            }

            sb.Append("</ha_custom_button_event>").Append(Environment.NewLine);
            return sb.ToString();
        }

    }
}
