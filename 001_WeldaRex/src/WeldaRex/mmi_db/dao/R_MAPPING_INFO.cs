/*
 * Holds one mapping record with its version strings and optional item list, and can make an
 * independent copy of it.
 */
namespace WeldaRex.mmi_db.dao
{
    using System.Collections.Generic;

    public class R_MAPPING_INFO
    {
        public string audio_data_version;
        public List<int> code_id = new List<int>();
        public string cust_data_version;
        public string dha_version;
        public string dsp_param_version;
        public string dsp_version;
        public string ha_parameter_version;
        public string eco_name;
        public int eco;
        public string is_active;
        public List<R_MAPPING_INFO_ITEM> items;
        public string lm_user;
        public string mcu_version;
        public string mp_data_version;
        public int mapping_id;
        public int ct_setting_id;
        public int part_id;
        public string pa_name;
        public int pa;
        public int project_id;
        public string time_stamp;

        /// <summary>
        /// Every field is copied. code_id gets a new list with the same numbers, and each item is
        /// copied through R_MAPPING_INFO_ITEM.copy, so changing either list of the copy leaves the
        /// original untouched. A null items list stays null in the copy. The copy's code_id list is
        /// created at construction, but a null code_id on the source makes AddRange throw.
        /// </summary>
        public R_MAPPING_INFO copy()
        {
            R_MAPPING_INFO r_m = new R_MAPPING_INFO {
                mapping_id = this.mapping_id,
                ct_setting_id = this.ct_setting_id,
                project_id = this.project_id,
                part_id = this.part_id,
                pa = this.pa,
                eco = this.eco,
                pa_name = this.pa_name,
                eco_name = this.eco_name,
                mcu_version = this.mcu_version,
                dsp_version = this.dsp_version,
                dha_version = this.dha_version,
                audio_data_version = this.audio_data_version,
                mp_data_version = this.mp_data_version,
                ha_parameter_version = this.ha_parameter_version,
                time_stamp = this.time_stamp,
                lm_user = this.lm_user,
                is_active = this.is_active,
                cust_data_version = this.cust_data_version,
                dsp_param_version = this.dsp_param_version
            };
            r_m.code_id.AddRange(this.code_id);
            if (this.items != null)
            {
                r_m.items = new List<R_MAPPING_INFO_ITEM>();
                foreach (R_MAPPING_INFO_ITEM r_mii in this.items)
                {
                    r_m.items.Add(r_mii.copy());
                }
            }
            return r_m;
        }
    }
}
