/*
 * Maps one database row with part, project, pa, eco and package columns onto a plain object.
 */
namespace WeldaRex.mmi_db.dao
{
    using System;
    using System.Data;

    public class C_PART_NO
    {
        public string eco;
        public string eco_name;
        public int part_id;
        public string part_name;
        public string package_type;
        public string pa;
        public int project_id;

        public static C_PART_NO toPartNo(DataRow dr)
        {
            // A missing column throws, and a null part_id or project_id makes Convert.ToInt32
            // throw. Null text columns become empty strings.
            C_PART_NO cp_no = new C_PART_NO {
                part_id = Convert.ToInt32(dr["part_id"]),
                project_id = Convert.ToInt32(dr["project_id"]),
                pa = dr["pa"].ToString(),
                eco = dr["eco"].ToString(),
                part_name = dr["part_name"].ToString(),
                eco_name = dr["eco_name"].ToString(),
                package_type = dr["package_type"].ToString()
            };
            return cp_no;
        }
    }
}
