/*
 * Downloads an archive from the update URL into the output folder, extracts only its .csv entries
 * into the vp_event config folder, then deletes the archive, all inside the constructor with start
 * and end logged.
 */
using System;
using System.IO.Compression;
using WeldaRex.mmi_excel2xml;

namespace WeldaRex.mmi_db
{
    public class DownloadVPEventXMLHTTP
    {
        /// <summary>
        /// Archive name appended both to the remote base URL and to the local output folder.
        /// </summary>
        public static String Filename = "MMI_DB_vp_event.zip";

        public DownloadVPEventXMLHTTP()
        {
            LogBinMsg.getLog().log("[DownloadVPEventXMLHTTP] start");
            String url_from = FullImageFindXML.MMI_UPDATE_URL + Filename;
            String url_to = FullImageFindXML.output_dir + Filename;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(url_to);
            // DownloadFile needs the target folder to exist before it writes.
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create(); // If it doesn't, create it.
            }
            using (System.Net.WebClient client = new System.Net.WebClient())
            { client.DownloadFile(url_from, url_to); }
            if (!System.IO.Directory.Exists(FullImageFindXML.output_dir_config_vp_event))
            { System.IO.Directory.CreateDirectory(FullImageFindXML.output_dir_config_vp_event); }

            using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.OpenRead(url_to))
            {
                foreach (System.IO.Compression.ZipArchiveEntry entry in archive.Entries)
                {
                    // The match ignores case, so .CSV entries are extracted too; all other entries
                    // are skipped.
                    if (entry.FullName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        string destinationPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(FullImageFindXML.output_dir_config_vp_event, entry.FullName));
                        // Entries whose resolved path leaves the target folder, such as ../x.csv,
                        // are skipped instead of written.
                        if (!IsInsideDirectory(FullImageFindXML.output_dir_config_vp_event, destinationPath))
                        {
                            continue;
                        }
                        // Overwrite is true, so a CSV left by an earlier download is replaced.
                        entry.ExtractToFile(destinationPath, true);
                    }
                }
            }

            System.IO.File.Delete(url_to);
            LogBinMsg.getLog().log("[DownloadVPEventXMLHTTP] end");
        }

        private static bool IsInsideDirectory(string baseDir, string fullPath)
        {
            // Combining with "." and resolving gives a normalized absolute root; a null baseDir
            // resolves against the current directory.
            string root = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir ?? "", "."));
            // The trailing separator keeps a sibling such as C:\out2\a.csv from passing the prefix
            // test for root C:\out.
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
