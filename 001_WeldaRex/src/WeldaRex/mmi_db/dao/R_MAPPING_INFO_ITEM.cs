/*
 * Holds one item of a mapping record and can copy it.
 */
namespace WeldaRex.mmi_db.dao
{
    public class R_MAPPING_INFO_ITEM
    {
        public string cust_id;
        public string name_;
        public int mapping_id;
        public int mapping_item_id;
        public string user_value_l;
        public string user_value_r;
        public string visible_;

        /// <summary>
        /// All seven fields are ints or strings, so the copy shares no changeable state with the
        /// original.
        /// </summary>
        public R_MAPPING_INFO_ITEM copy()
        {
            return new R_MAPPING_INFO_ITEM { 
                mapping_item_id = this.mapping_item_id,
                mapping_id = this.mapping_id,
                cust_id = this.cust_id,
                name_ = this.name_,
                visible_ = this.visible_,
                user_value_l = this.user_value_l,
                user_value_r = this.user_value_r
            };
        }
    }
}
