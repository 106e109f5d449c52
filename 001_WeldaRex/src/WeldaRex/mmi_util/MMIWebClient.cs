using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using WeldaRex.mmi_db;
using WeldaRex.mmi_db.dao;
using static WeldaRex.FileSystemTable;
using ImageInfo = WeldaRex.ota_rd.ReadImageFile.ImageInfo;

namespace WeldaRex.mmi_util
{
    /// <summary>
    /// Client of the MMI web service, used by MMI_SQL_Util and MySQLUtil when MMI_SQL_Util.IS_HTTP
    /// is set. Each query posts its arguments as form fields p0, p1, ... to URL + query name and
    /// reads the rows back as a JSON array; binary columns come as Base64 text.
    /// </summary>
    public class MMIWebClient
    {
        /// <summary>
        /// Address of the web service; the code names none, so it points at this machine.
        /// </summary>
        public static string URL = "http://127.0.0.1/MMIService/";

        private static DataTable call(string name, params object[] args)
        {
            NameValueCollection form = new NameValueCollection();
            for (int i = 0; i < args.Length; i++)
            {
                form["p" + i] = Convert.ToString(args[i]);
            }
            using (WebClient client = new WebClient())
            {
                string json = Encoding.UTF8.GetString(client.UploadValues(URL + name, form));
                return JsonConvert.DeserializeObject<DataTable>(json) ?? new DataTable();
            }
        }

        private static byte[] toBytes(object obj)
        {
            return obj is byte[] ? (byte[])obj : Convert.FromBase64String(obj.ToString());
        }

        private static List<string> toList(DataTable dt)
        {
            List<string> ret = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(dr[0].ToString());
            }
            return ret;
        }

        public static DataTable query_sql(string sql) { return call("query_sql", sql); }
        public static DataTable query_enum_define_item(string enum_name) { return call("query_enum_define_item", enum_name); }
        public static DataTable query_active_mapping_list() { return call("query_active_mapping_list"); }
        public static bool has_privilege(string user_id) { return call("has_privilege", user_id).Rows.Count > 0; }
        public static DataTable query_last_setting() { return call("query_last_setting"); }

        public static int query_last_setting_id(int project_id, string setting_type)
        {
            DataTable dt = call("query_last_setting_id", project_id, setting_type);
            return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["ct_setting_id"]) : -1;
        }

        public static DataTable query_common_item(int project_id, string cust_id) { return call("query_common_item", project_id, cust_id); }
        public static DataTable query_voice_prompt_event(int project_id) { return call("query_voice_prompt_event", project_id); }
        public static DataTable query_invisible_define_by_part(int mapping_id) { return call("query_invisible_define_by_part", mapping_id); }

        public static bool is_exist_cust_setting(R_CUST_SETTING rcs)
        {
            return call("is_exist_cust_setting", rcs.project_id, rcs.cust_version, rcs.cust_sub_version, rcs.cust_sub2_version).Rows.Count > 0;
        }

        public static Dictionary<string, byte[]> query_images(int ct_setting_id)
        {
            Dictionary<string, byte[]> dic = new Dictionary<string, byte[]>();
            foreach (DataRow dr in call("query_images", ct_setting_id).Rows)
            {
                dic[dr["img_name"].ToString()] = toBytes(dr["img_data"]);
            }
            return dic;
        }

        public static byte[] query_image(int ct_setting_id, ImageName imgName)
        {
            DataTable dt = call("query_image", ct_setting_id, imgName);
            if (dt.Rows.Count == 0)
            {
                throw new Exception("data_not_found, ct_setting_id=" + ct_setting_id + ", imgName=" + imgName);
            }
            return toBytes(dt.Rows[0]["img_data"]);
        }

        public static R_MAPPING_INFO query_mapping_info(int mapping_id)
        {
            DataTable dt = call("query_mapping_info", mapping_id);
            if (dt.Rows.Count == 0)
            {
                throw new Exception("mapping_info_not_found," + mapping_id);
            }
            DataRow dr = dt.Rows[0];
            return new R_MAPPING_INFO
            {
                mapping_id = Convert.ToInt32(dr["mapping_id"]),
                ct_setting_id = Convert.ToInt32(dr["ct_setting_id"]),
                project_id = Convert.ToInt32(dr["project_id"]),
                part_id = Convert.ToInt32(dr["part_id"]),
                pa = Convert.ToInt32(dr["pa"]),
                eco = Convert.ToInt32(dr["eco"]),
                cust_data_version = dr["cust_data_version"].ToString(),
                dsp_param_version = dr["dsp_param_version"].ToString(),
                audio_data_version = dr["audio_data_version"].ToString(),
                mp_data_version = dr["mp_data_version"].ToString(),
                ha_parameter_version = dr["ha_parameter_version"].ToString(),
                pa_name = dr["pa_name"].ToString(),
                eco_name = dr["eco_name"].ToString(),
                mcu_version = dr["mcu_version"].ToString(),
                dsp_version = dr["dsp_version"].ToString(),
                dha_version = dr["dha_version"].ToString(),
                time_stamp = dr["time_stamp"].ToString(),
                lm_user = dr["lm_user"].ToString(),
                is_active = dr["is_active"].ToString()
            };
        }

        public static List<string> query_display_template_name(int project_id) { return toList(call("query_display_template_name", project_id)); }
        public static List<string> query_mapping_info_key_item(int project_id, string column_name) { return toList(call("query_mapping_info_key_item", project_id, column_name)); }

        public static DataTable query_mapping_info_list(int project_id, string pa_name, string cust_data_version, string dsp_param_version, string mcu_version, string dsp_version, string display_template_name, bool is_active)
        {
            return call("query_mapping_info_list", project_id, pa_name, cust_data_version, dsp_param_version, mcu_version, dsp_version, display_template_name, is_active);
        }

        public static DataTable query_part_no() { return call("query_part_no"); }
        public static DataTable query_part_no(int part_id) { return call("query_part_no", part_id); }
        public static DataTable query_cust_define_enum(int ct_setting_id) { return call("query_cust_define_enum", ct_setting_id); }
        public static DataTable query_ref_setting(int ct_setting_id) { return call("query_ref_setting", ct_setting_id); }
        public static DataTable query_cust_item(int ct_setting_id) { return call("query_cust_item", ct_setting_id); }
        public static DataTable query_project(byte project_id) { return call("query_project", project_id); }
        public static DataTable query_cust_setting(int ct_setting_id) { return call("query_cust_setting", ct_setting_id); }

        public static DataTable query_all_image(string date_from, string date_to, int project_id, string comment, string image_name)
        {
            return call("query_all_image", date_from, date_to, project_id, comment, image_name);
        }

        public static DataTable query_cust_setting(string date_from, string date_to, string project_name, string comment, bool isOnlyActive, string setting_type)
        {
            return call("query_cust_setting_list", date_from, date_to, project_name, comment, isOnlyActive, setting_type);
        }

        public static DataTable query_mapping_info_item(int mapping_id) { return call("query_mapping_info_item", mapping_id); }

        public static List<ImageInfo> query_code_images_by_mapping(int mapping_id, bool has_img_data)
        {
            List<ImageInfo> ret = new List<ImageInfo>();
            foreach (DataRow dr in call("query_code_images_by_mapping", mapping_id, has_img_data).Rows)
            {
                ret.Add(MMI_SQL_Util.to_image_info(dr));
            }
            return ret;
        }

        public static ImageInfo query_code_images(int code_id, bool has_img_data)
        {
            DataTable dt = call("query_code_images", code_id, has_img_data);
            if (dt.Rows.Count == 0)
            {
                throw new Exception("code image not found : " + code_id);
            }
            return MMI_SQL_Util.to_image_info(dt.Rows[0]);
        }
    }
}
