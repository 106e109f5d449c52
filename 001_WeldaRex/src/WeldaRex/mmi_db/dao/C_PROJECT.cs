/*
 * Holds fixed project_id numbers to compare with project_id values read from the database.
 */
namespace WeldaRex.mmi_db.dao
{
    public class C_PROJECT
    {
        /// <summary>
        /// The thirteen values cover 1 to 13 once each, but declaration order does not follow the
        /// numbers, so check any new id against all of them.
        /// </summary>
        public static readonly byte project_id_267c = 1;
        public static readonly byte project_id_267g = 2;
        public static readonly byte project_id_279 = 3;
        public static readonly byte project_id_279c = 4;
        public static readonly byte project_id_279c_adapter = 13;
        public static readonly byte project_id_279c_dongle = 6;
        public static readonly byte project_id_279c_ha = 7;
        public static readonly byte project_id_281 = 5;
        public static readonly byte project_id_281_dongle = 8;
        public static readonly byte project_id_281c = 10;
        public static readonly byte project_id_281c_dongle = 11;
        public static readonly byte project_id_327 = 9;
        public static readonly byte project_id_327_dongle = 12;
    }
}
