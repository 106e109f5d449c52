/*
 * Keeps user preferences as string key/value pairs in a static dictionary mirrored to an INI file
 * in the user's Personal folder, with the constants serving as key names. readINI loads the file
 * into memory, and getValue reads only from memory. setValue and setFolder change one key and
 * rewrite the whole file. Read and write errors are logged instead of thrown, except where
 * setValue loads the file itself.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace WeldaRex
{
    public class PrefUtil
    {
        public const string last_folder_c_h = "last_folder_c_h";
        public const string last_folder_save_image = "last_folder_save_image";
        public const string last_folder_read_image = "last_folder_read_image";
        public const string last_folder_excel = "last_folder_excel";
        public const string last_folder_xml = "last_folder_xml";
        public const string last_folder_wav = "last_folder_wav";
        public const string mysql_server_ip = "mysql_server_ip";
        public const string mmi_output_path = "mmi_output_path";
        public const string flashdownloader_com_port="flashdownloader_com_port";
        public const string flashdownloader_baud_rate = "flashdownloader_baud_rate";

        public const string connection_type = "connection_type";
        public const string com_port_UART = "com_port_UART";
        public const string com_port_AWSPP = "com_port_AWSPP";
        public const string com_port_AWSPP2 = "com_port_AWSPP2";
        public const string com_port_SPP = "com_port_SPP";
        public const string com_port_BLE = "com_port_BLE";
        public const string com_port_KH9210 = "com_port_KH9210";
        public const string baud_rate_SPP = "baud_rate_SPP";
        public const string baud_rate_UART = "baud_rate_UART";
        public const string baud_rate_AWSPP = "baud_rate_AWSPP";
        public const string baud_rate_AWSPP2 = "baud_rate_AWSPP2";
        public const string ble_bd_addr = "ble_bd_addr";
        public const string ble_device_name = "ble_device_name";
        public const string ble_addr_type = "ble_addr_type";
        public const string hc05_bd_addr = "hc05_bd_addr";
        public const string hc05_device_name = "hc05_device_name";
        public const string awspp2_bd_addr = "awspp2_bd_addr";
        public const string awspp2_device_name = "awspp2_device_name";
        public const string hid_bd_addr = "hid_bd_addr";
        public const string hid_device_name = "hid_device_name";
        public const string spp2_bd_addr = "spp2_bd_addr";

        public const string anc_pink_noise_wav_filename = "anc_pink_noise_wav_filename";
        public const string anc_white_noise_wav_filename = "anc_white_noise_wav_filename";
        public const string anc_tuning_project_path = "anc_tuning_project_path";
        public const string anc_project_file_recently_open_filenames = "anc_project_file_recently_open_filenames";
        public const string anc_test_noise_wav_filename = "anc_test_noise_wav_filename";
        public const string auto_test_device1_default_com_port = "auto_test_device1_default_com_port";

        public const string auto_test_device2_default_com_port = "auto_test_device2_default_com_port";
        public const string auto_test_default_baud_rate = "auto_test_default_baud_rate";
        public const string auto_test_tracer_database_filename = "auto_test_tracer_database_filename";
        public const string auto_test_flow_name_selected = "auto_test_flow_name_selected";
        public const string auto_test_ic_selected = "auto_test_ic_index_selected";
        public const string auto_test_frontline_ini_filename = "auto_test_frontline_ini_filename";
        public const string velrovio_rd_selected_function = "velrovio_rd_selected_function";
        public const string velrovio_rd_hid_remote_bd_addr = "velrovio_rd_hid_remote_bd_addr";

        private static LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Joined with a backslash, so the path takes Windows form.
        /// </summary>
        public static string _INI_filename = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\dorrilia.ini";
        static Dictionary<string, string> _dicINI = new Dictionary<string, string>();

        /// <summary>
        /// Returns "" for an unknown key, and for every key until readINI or setValue has loaded
        /// the file.
        /// </summary>
        public static string getValue(string key)
        {
            if (_dicINI.ContainsKey(key) == true)
            {
                return _dicINI[key];
            }
            return "";
        }

        /// <summary>
        /// Stores a directory: value itself when it is an existing directory, otherwise its parent,
        /// e.g. "C:\d\f.txt" gives "C:\d" even if the file does not exist.
        /// </summary>
        public static void setFolder(string key, string value)
        {
            if (Directory.Exists(value) == true)
            {
                setValue(key, value);
            }
            else
            {
                FileInfo fi = new FileInfo(value);
                setValue(key, fi.DirectoryName);
            }
        }

        /// <summary>
        /// Loads the file only while the dictionary is empty, so a first set does not wipe the
        /// stored keys; this call to Utils.readINI has no try, so its exceptions reach the caller.
        /// Every call rewrites the file.
        /// </summary>
        public static void setValue(string key, string value)
        {
            if (_dicINI.Count <= 0) _dicINI = Utils.readINI(_INI_filename);

            _dicINI[key] = value;
            writeINI();
        }

        /// <summary>
        /// On failure the error is logged and the previous dictionary is returned unchanged.
        /// </summary>
        public static Dictionary<string, string> readINI()
        {
            try
            {
                _dicINI = Utils.readINI(_INI_filename);
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }

            return _dicINI;
        }

        public static void writeINI()
        {
            try
            {
                List<string> listINI = new List<string>();
                // Each pair becomes one "key=value" line in dictionary order, and
                // File.WriteAllLines replaces the file's previous content.
                foreach (KeyValuePair<string, string> kvp in _dicINI) listINI.Add(kvp.Key + "=" + kvp.Value);
                File.WriteAllLines(_INI_filename, listINI.ToArray());
            }
            catch (Exception ex)
            {
                _log.writeError(ex);
            }
        }
    }
}
