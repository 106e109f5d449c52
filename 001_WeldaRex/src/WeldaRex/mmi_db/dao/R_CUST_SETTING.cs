/*
 * Holds one customer setting read from the database and turns table rows into setting objects and
 * UI setting items. toSetting maps a setting row; it throws when a required column is missing or
 * malformed and leaves optional columns null. toUIItems maps each row of a table to a
 * UI_Setting_Item, copying only the columns the table has. getCustVersion joins the version parts
 * of a filled setting into one dotted string. The image dictionary, UI list, reference list,
 * mapping and image info fields start empty or null and are not filled here.
 */
namespace WeldaRex.mmi_db.dao
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Text;
    using WeldaRex.mmi_mapping;
    using UI_Setting_Item = WeldaRex.mmi_excel2xml.MMI_Excel2XML.UI_Setting_Item;
    using ImageInfo = WeldaRex.ota_rd.ReadImageFile.ImageInfo;

    public class R_CUST_SETTING
    {
        public string cust_sub2_version;
        public string cust_sub_version;
        public string cust_version;
        public string display_template_name;
        public Dictionary<string, byte[]> dic_img_data = new Dictionary<string, byte[]>();
        public string dsp_tbl_version;
        public ImageInfo iiMP_Data;
        public string image_version;
        public string image_version_prj;
        public string is_active;
        public List<UI_Setting_Item> listUI = new List<UI_Setting_Item>();
        public List<R_CUST_SETTING> listRef = new List<R_CUST_SETTING>();
        public DateTime lm_time;
        public string lm_user;
        public string comment_text;
        public int ct_setting_id;
        public MMI_Mapping mm;
        public int param_num;
        public int project_id;
        public SettingType setting_type;

        public string getCustVersion()
        {
            // Joins image_version_prj, cust_version, cust_sub_version and cust_sub2_version with
            // dots and adds .0.0, so the parts 3, 1, 2 and 0 give 3.1.2.0.0.0. A null part adds
            // nothing, which leaves two dots side by side.
            StringBuilder builder = new StringBuilder();
            builder.Append(this.image_version_prj).Append(".");
            builder.Append(this.cust_version).Append(".");
            builder.Append(this.cust_sub_version).Append(".");
            builder.Append(this.cust_sub2_version).Append(".0.0");
            return builder.ToString();
        }

        public static List<UI_Setting_Item> toUIItems(DataTable dt)
        {
            List<UI_Setting_Item> list = new List<UI_Setting_Item>();
            foreach (DataRow row in dt.Rows)
            {
                UI_Setting_Item item = new UI_Setting_Item();
                // Each check tests the row's table, so every row sees the same columns. A column
                // absent from the table leaves that item field as UI_Setting_Item sets it.
                if (row.Table.Columns.Contains("supported"))
                {
                    item.Supported = row["supported"].ToString();
                }
                if (row.Table.Columns.Contains("cust_id"))
                {
                    item.CUST_ID = row["cust_id"].ToString();
                }
                if (row.Table.Columns.Contains("display_tree"))
                {
                    item.Display_Tree = row["display_tree"].ToString();
                }
                if (row.Table.Columns.Contains("category"))
                {
                    item.category = row["category"].ToString();
                }
                if (row.Table.Columns.Contains("display_category"))
                {
                    item.Display_Category = row["display_category"].ToString();
                }
                if (row.Table.Columns.Contains("data_type"))
                {
                    item.type = row["data_type"].ToString();
                }
                if (row.Table.Columns.Contains("display_type"))
                {
                    item.Display_Type = row["display_type"].ToString();
                }
                if (row.Table.Columns.Contains("name_"))
                {
                    item.name = row["name_"].ToString();
                }
                if (row.Table.Columns.Contains("display_name"))
                {
                    item.Display_name = row["display_name"].ToString();
                }
                if (row.Table.Columns.Contains("width"))
                {
                    item.width = row["width"].ToString();
                }
                if (row.Table.Columns.Contains("default_value"))
                {
                    item.default_value = row["default_value"].ToString();
                }
                if (row.Table.Columns.Contains("help_"))
                {
                    item.help = row["help_"].ToString();
                }
                if (row.Table.Columns.Contains("enum_"))
                {
                    item.enum_ = row["enum_"].ToString();
                }
                if (row.Table.Columns.Contains("visible_"))
                {
                    item.Visible = row["visible_"].ToString();
                }
                if (row.Table.Columns.Contains("dimension"))
                {
                    item.Dimension = row["dimension"].ToString();
                }
                if (row.Table.Columns.Contains("unit"))
                {
                    item.unit = row["unit"].ToString();
                }
                if (row.Table.Columns.Contains("display_description"))
                {
                    item.Display_Description = row["display_description"].ToString();
                }
                if (row.Table.Columns.Contains("description_"))
                {
                    item.Description = row["description_"].ToString();
                }
                if (row.Table.Columns.Contains("max_value"))
                {
                    item.Max = row["max_value"].ToString();
                }
                // The column is looked up as min_vaule exactly as written; a column with any other
                // spelling leaves Min unset.
                if (row.Table.Columns.Contains("min_vaule"))
                {
                    item.Min = row["min_vaule"].ToString();
                }
                if (row.Table.Columns.Contains("group_"))
                {
                    item.Group = row["group_"].ToString();
                }
                // Each item gets a new two-slot array, with user_value_l in slot 0 and
                // user_value_r in slot 1. A slot stays null when its column is absent.
                item.User_Values = new string[2];
                if (row.Table.Columns.Contains("user_value_l"))
                {
                    item.User_Values[0] = row["user_value_l"].ToString();
                }
                if (row.Table.Columns.Contains("user_value_r"))
                {
                    item.User_Values[1] = row["user_value_r"].ToString();
                }
                // User_Value repeats the left value, so it always matches User_Values[0] when that
                // column exists.
                if (row.Table.Columns.Contains("user_value_l"))
                {
                    item.User_Value = row["user_value_l"].ToString();
                }
                if (row.Table.Columns.Contains("ct_item_id"))
                {
                    item.ct_item_id = row["ct_item_id"].ToString();
                }
                list.Add(item);
            }
            return list;
        }

        public static R_CUST_SETTING toSetting(DataRow dr)
        {
            // ct_setting_id, project_id and image_version_prj are required. A missing column
            // throws, and a null id makes Convert.ToInt32 throw.
            R_CUST_SETTING r_setting = new R_CUST_SETTING {
                ct_setting_id = Convert.ToInt32(dr["ct_setting_id"]),
                project_id = Convert.ToInt32(dr["project_id"]),
                image_version_prj = dr["image_version_prj"].ToString()
            };
            // The three version parts share one try, so if cust_version is missing, both sub
            // versions stay null too, even when their columns exist.
            try
            {
                r_setting.cust_version = dr["cust_version"].ToString();
                r_setting.cust_sub_version = dr["cust_sub_version"].ToString();
                r_setting.cust_sub2_version = dr["cust_sub2_version"].ToString();
            }
            catch (Exception)
            {
            }
            try
            {
                r_setting.dsp_tbl_version = dr["dsp_tbl_version"].ToString();
            }
            catch (Exception)
            {
            }
            // comment_text through is_active are required and throw when missing.
            r_setting.comment_text = dr["comment_text"].ToString();
            r_setting.param_num = Convert.ToInt32(dr["param_num"]);
            r_setting.lm_user = dr["lm_user"].ToString();
            // lm_time must be text in exactly the yyyy-MM-dd_HH:mm:ss form, with an underscore
            // between date and time. A null value becomes an empty string and throws
            // FormatException.
            r_setting.lm_time = DateTime.ParseExact(dr["lm_time"].ToString(), "yyyy-MM-dd_HH:mm:ss", CultureInfo.InvariantCulture);
            r_setting.is_active = dr["is_active"].ToString();
            try
            {
                r_setting.display_template_name = dr["display_template_name"].ToString();
            }
            catch (Exception)
            {
            }
            try
            {
                r_setting.image_version = dr["image_version"].ToString();
            }
            catch (Exception)
            {
            }
            try
            {
                // The match ignores case, so dp gives DP, and Enum.Parse also accepts a numeric
                // string. Any parse failure becomes an exception that names the value.
                r_setting.setting_type = (SettingType) Enum.Parse(typeof(SettingType), dr["setting_type"].ToString(), true);
            }
            catch (Exception)
            {
                throw new Exception("unkonw type : " + dr["setting_type"].ToString());
            }
            return r_setting;
        }

        /// <summary>
        /// The values CT = 0, DP = 1 and CDM = 2 follow declaration order.
        /// </summary>
        public enum SettingType
        {
            CT,
            DP,
            CDM
        }
    }
}
