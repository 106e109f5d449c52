/*
 * Data access for a MySQL database that holds customer settings, display items, common items, enum
 * definitions, image files, code images and mapping records. Many public methods first check the
 * static IS_HTTP switch: when it is set, reads go to MMIWebClient and most writes throw
 * NotImplementedException. Otherwise, reads build SQL text and run it through MySQLUtil.query.
 * Writes take a connection from MySQLUtil.getConn, begin a transaction and call private helpers
 * that share that connection, then commit, or roll back, log and rethrow, and always close the
 * connection. Helpers that insert a parent row read LAST_INSERT_ID on the same connection right
 * away and pass that id to the child rows, so the order of those calls matters.
 */
using static WeldaRex.FileSystemTable;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using WeldaRex.mmi_db.dao;
using WeldaRex.mmi_excel2xml;
using WeldaRex.mmi_util;
using WeldaRex.ota_rd;

namespace WeldaRex.mmi_db
{
    /// <summary>
    /// Static class with no instance state. The only shared state is the logger, the user name and
    /// the IS_HTTP switch below, and every method reads or writes the database by itself.
    /// </summary>
    public class MMI_SQL_Util
    {
        /// <summary>
        /// One logger for the whole class. Catch blocks write errors to it, and LAST_INSERT_ID and
        /// the CDM reference insert trace ids through it.
        /// </summary>
        static private LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Read once when the type is initialized, from the Windows identity of the running
        /// process, in the form "DOMAIN\name". Most writes in this class stamp it into lm_user
        /// columns. Some paths take lm_user from the caller's object instead.
        /// </summary>
        static private string _lm_user = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
        /// <summary>
        /// Public, mutable and not synchronized. Set it before any query runs. When true, supported
        /// reads are forwarded to MMIWebClient, and the write methods that check it throw
        /// NotImplementedException.
        /// </summary>
        public static bool IS_HTTP = false;

        /// <summary>
        /// Used only for values placed inside single-quoted SQL literals. Numbers and enum names
        /// are concatenated without it. A null input becomes an empty string, so the literal reads
        /// '' and the concatenation does not fail.
        /// </summary>
        private static string escape_sql(string value)
        {
            // MySqlHelper.EscapeString escapes quote and backslash characters, so the text stays
            // inside its surrounding quotes.
            return value == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Returns the items of one enum definition, found by enum_name through a subquery. If no
        /// definition has that name, the subquery gives NULL and the result is empty. If several
        /// definitions share the name, MySQL rejects the "=" subquery because it returns more than
        /// one row.
        /// </summary>
        public static DataTable query_enum_define_item(string enum_name)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_enum_define_item(enum_name);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT def_id, seq, key_data, value_data, key_text FROM r_enum_define_item ");
            sb.Append("where def_id = (SELECT def_id FROM r_enum_define where enum_name = '" + escape_sql(enum_name) + "') ");
            // Items are written by add_enum_define with seq counting 1, 2, 3 …, so ordering by seq
            // gives back the insertion order of each definition.
            sb.Append("order by def_id,seq ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Lists active mappings, oldest first. Rows written by this class store time_stamp as
        /// yyyyMMdd_HHmmss text, so sorting the text also sorts by time.
        /// </summary>
        public static DataTable query_active_mapping_list()
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_active_mapping_list();
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("select mapping_id, ct_setting_id, time_stamp from r_mapping_info where is_active='Y' order by time_stamp ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Stamps one setting with the current user and time. The id check comes before the IS_HTTP
        /// check, so an id of 0 or less returns quietly even in HTTP mode instead of throwing.
        /// </summary>
        public static void update_ct_setting_lm_time(int ct_setting_id)
        {
            if (ct_setting_id <= 0)
            {
                return;
            }

            if (IS_HTTP)
            {
                throw new NotImplementedException("update_ct_setting_lm_time");
            }

            // Declared outside the try block so the catch and finally blocks can see whichever of
            // the two was created before a failure.
            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                // The time is taken before the connection opens, so lm_time records when the call
                // began.
                DateTime t = System.DateTime.Now;

                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                StringBuilder sb = new StringBuilder();
                sb.Append("update r_cust_setting set lm_user=@lm_user, lm_time=@lm_time where ct_setting_id=@ct_setting_id ");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                cmd.Parameters.AddWithValue("@lm_time", t);
                cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);
                cmd.ExecuteNonQuery();

                // Nothing is committed unless the update above returned without an exception.
                tran.Commit();
            }
            catch (Exception ex)
            {
                // The rollback has its own try block. If the rollback fails, that failure is
                // logged and the original exception is still the one rethrown below.
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                // The original error is logged here and then rethrown to the caller. The caller
                // gets the failure, not a return value.
                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                // conn is still null when getConn itself threw, so the close is guarded. Otherwise
                // the connection is closed whether the work committed or rolled back.
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Sets is_active to "Y" or "N" on all listed settings in one statement. Other queries
        /// filter on is_active='Y', so "N" hides a setting from query_last_setting and from
        /// query_cust_setting when isOnlyActive is set.
        /// </summary>
        public static void update_ct_setting_active(List<int> list_ct_setting_id, bool is_active)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("update_ct_setting_active");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                StringBuilder sb = new StringBuilder();

                // The id list is turned into an IN clause by MySQLUtil.convertToIN and placed in
                // the text. Only the flag travels as a parameter.
                sb.Append("UPDATE r_cust_setting SET is_active=@is_active WHERE ct_setting_id in " + MySQLUtil.convertToIN(list_ct_setting_id));

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.Clear();
                // The column stores letters. A true value writes "Y" and false writes "N".
                cmd.Parameters.AddWithValue("@is_active", is_active ? "Y" : "N");
                cmd.ExecuteNonQuery();

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Same pattern as update_ct_setting_active, applied to r_mapping_info.
        /// query_active_mapping_list and query_mapping_info_list with is_active set only return the
        /// "Y" rows.
        /// </summary>
        public static void update_mapping_active(List<int> list_mapping_id, bool is_active)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("update_mapping_active");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                StringBuilder sb = new StringBuilder();

                sb.Append("update r_mapping_info set is_active=@is_active where mapping_id in " + MySQLUtil.convertToIN(list_mapping_id));

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@is_active", is_active ? "Y" : "N");
                cmd.ExecuteNonQuery();

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when the bare user name has a row in c_privilege. A null user_id throws a
        /// NullReferenceException at IndexOf before any query runs.
        /// </summary>
        public static bool has_privilege(string user_id)
        {
            {
                // The domain prefix is cut at the first backslash. "DOMAIN\name" becomes "name",
                // and "a\b\c" becomes "b\c". A name without a backslash is kept as it is.
                int idx = user_id.IndexOf("\\");
                if (idx != -1)
                {
                    user_id = user_id.Substring(idx + 1);
                }
            }

            // The prefix is stripped before the branch, so the web client and the direct query
            // both receive the bare name.
            if (IS_HTTP)
            {
                return MMIWebClient.has_privilege(user_id);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT user_id FROM c_privilege where user_id='" + escape_sql(user_id) + "' ");
            // Any matching row grants the privilege. The columns returned are not inspected.
            return MySQLUtil.query(sb.ToString()).Rows.Count > 0;
        }

        /// <summary>
        /// Returns the named items of the first setting whose (cust_id, name_) pair does not occur
        /// among the named items of the second setting. For example, if the first setting holds
        /// (5,"vol") and (7,"mode") and the second holds (5,"vol"), only (7,"mode") comes back,
        /// together with its ct_item_id. There is no IS_HTTP branch.
        /// </summary>
        public static DataTable query_unused_item(int ct_setting_id_cust_dsp, int ct_setting_id_display)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("select cust_id, name_,  ct_item_id from ");
            sb.Append("( select cust_id, name_, ct_item_id ");
            sb.Append("from r_cust_item ");
            sb.Append("where ct_setting_id = " + ct_setting_id_cust_dsp + " ");
            // Rows with an empty or NULL cust_id or name_ are dropped, because length('') is 0 and
            // length(NULL) is NULL, and neither passes "> 0".
            sb.Append(") t1 where length(cust_id) >0 and length(name_) >0 and row(cust_id, name_) not in ");
            sb.Append("( select cust_id, name_ ");
            sb.Append("from r_cust_item ");
            sb.Append("where ct_setting_id = " + ct_setting_id_display + " ");
            sb.Append("and length(name_) > 0 ");
            // Converting cust_id to a signed integer sorts "10" after "9", where sorting the text
            // would put it before.
            sb.Append(") order by CONVERT(cust_id, signed integer), name_ ");

            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns at most one row: the active CT or DP setting with the latest lm_time. lm_time
        /// comes back as fixed-width text in year-month-day_hour:minute:second form.
        /// </summary>
        public static DataTable query_last_setting()
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_last_setting();
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT ct_setting_id, setting_type, image_version, dsp_tbl_version, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time FROM r_cust_setting ");
            sb.Append("where setting_type in ('CT', 'DP') and is_active = 'Y' ");
            // Whether MySQL sorts by the formatted alias or by the raw column, the order is the
            // same, because the format is zero-padded and runs from year down to second.
            sb.Append("order by lm_time desc limit 1 ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns the ct_setting_id of the newest setting of the given type in a project, by
        /// lm_time. Active and inactive rows are both considered. Returns -1 when none exists.
        /// </summary>
        public static int query_last_setting_id(int project_id, string setting_type)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_last_setting_id(project_id, setting_type);
            }

            StringBuilder sb = new StringBuilder();
            // project_id is an int and is concatenated as a number. setting_type is text and goes
            // through escape_sql.
            sb.Append("SELECT ct_setting_id FROM r_cust_setting where project_id=" + project_id + " and setting_type='" + escape_sql(setting_type) + "' order by lm_time desc limit 1 ");
            DataTable dt = MySQLUtil.query(sb.ToString());
            if (dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["ct_setting_id"]);
            }
            return -1;
        }

        /// <summary>
        /// Builds a template table for display editing. It holds one header row per distinct
        /// display_category, with every other field blank, plus one row per common item of the
        /// project. display_tree and visible_ are then filled in from a CDM setting, matched by
        /// key.
        /// </summary>
        public static DataTable query_common_item_as_display_template(int project_id)
        {
            StringBuilder sb = new StringBuilder();

            // The blank literals give the header rows the same ten columns as the item rows, which
            // UNION requires.
            sb.Append("SELECT '' cust_id,	'' name_,	'' display_name,	display_category,	'' display_type, '' display_tree, '' visible_, '' group_, '' user_value_l, ''  user_value_r ");
            sb.Append("from ( ");
            sb.Append("select distinct display_category ");
            sb.Append("FROM r_common_item ");
            sb.Append("where display_category is not null and length(display_category)>0 ");
            sb.Append("and project_id=" + project_id + " order by display_category ");
            // A plain UNION drops exact duplicate rows between and within the two selects.
            sb.Append(") c union ");
            sb.Append("SELECT cust_id,	name_,	display_name,	display_category,	display_type, '' as display_tree, '' as visible_, '' as group_, '' as user_value_l, ''as  user_value_r ");
            sb.Append("FROM r_common_item ");
            sb.Append("where project_id=" + project_id + " ");
            // This ORDER BY applies to the whole union. Header rows have cust_id '', which casts
            // to 0, so they sort ahead of items with positive ids.
            sb.Append("order by CAST(cust_id AS UNSIGNED) ");

            DataTable dt = MySQLUtil.query(sb.ToString());

            {
                // project_id is reassigned here, so the overlay always comes from that fixed
                // project's CDM setting, whatever project the caller passed.
                project_id = Convert.ToInt32(WeldaRex.mmi_db.dao.C_PROJECT.project_id_267g);
                StringBuilder sb2 = new StringBuilder();
                sb2.Append("select cust_id, name_, display_category, display_tree, visible_, user_value_l, user_value_r  from r_cust_item where ct_setting_id = ");
                // The subquery picks the newest active CDM setting by lm_time. If there is none,
                // it yields NULL, dt2 is empty and no row is changed.
                sb2.Append("(select ct_setting_id from r_cust_setting where project_id=" + project_id + " and setting_type='CDM'  and is_active='Y' order by lm_time desc limit 1) ");

                DataTable dt2 = MySQLUtil.query(sb2.ToString());

                // Maps each CDM row's key to the row, so each template row needs only one lookup.
                Dictionary<string, DataRow> dic_row2 = new Dictionary<string, DataRow>();
                foreach (DataRow dr2 in dt2.Rows)
                {
                    string cust2 = dr2["cust_id"].ToString();
                    string name2 = dr2["name_"].ToString();
                    string cat2 = dr2["display_category"].ToString();
                    // A row with an empty name_ is a category header and is keyed by its category
                    // alone. Any other row is keyed as cust_id + "," + name_. For example, cust
                    // "12" with name "gain" gives "12,gain", and a header with category "Audio"
                    // gives "Audio".
                    string key2 = name2.Length == 0 ? cat2 : cust2 + "," + name2;

                    if (dic_row2.ContainsKey(key2))
                    {
                        // Two CDM rows with the same key would make the overlay ambiguous, so the
                        // whole call fails instead of picking one.
                        throw new Exception("duplicated : " + key2);
                    }

                    dic_row2[key2] = dr2;
                }

                foreach (DataRow dr in dt.Rows)
                {
                    string cust = dr["cust_id"].ToString();
                    string name = dr["name_"].ToString();
                    string cat = dr["display_category"].ToString();
                    // Uses the same key rule as the CDM rows, so a header row only ever matches a
                    // CDM header of the same category.
                    string key = name.Length == 0 ? cat : cust + "," + name;

                    // Only display_tree and visible_ are copied. group_ and the user values keep
                    // the blank literals from the first query.
                    if (dic_row2.ContainsKey(key))
                    {
                        DataRow dr2 = dic_row2[key];
                        dr["display_tree"] = dr2["display_tree"];
                        dr["visible_"] = dr2["visible_"];
                    }
                }
            }

            // The table is returned with its overlay applied in memory. Nothing is written back to
            // the database.
            return dt;
        }
        /// <summary>
        /// Returns the distinct, non-empty display categories of a project in sorted order. NULL
        /// categories are left out because length(NULL) &gt; 0 is not true.
        /// </summary>
        public static List<string> query_common_item_display_category(int project_id)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT distinct display_category ");
            sb.Append("FROM r_common_item where project_id=" + project_id + " and length(display_category)>0 ");
            sb.Append("order by display_category ");

            List<string> ret = new List<string>();
            DataTable dt = MySQLUtil.query(sb.ToString());
            foreach (DataRow dr1 in dt.Rows)
            {
                ret.Add(dr1["display_category"].ToString());
            }
            return ret;
        }

        /// <summary>
        /// Saves display items for one setting in one transaction. An item that already carries a
        /// ct_item_id is updated by that id. An item with a null or empty ct_item_id is inserted
        /// under ct_setting_id.
        /// </summary>
        public static void add_update_display_item(int ct_setting_id, List<MMI_Excel2XML.UI_Setting_Item> list)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {

                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                List<MMI_Excel2XML.UI_Setting_Item> listUpdate = new List<MMI_Excel2XML.UI_Setting_Item>();
                List<MMI_Excel2XML.UI_Setting_Item> listNew = new List<MMI_Excel2XML.UI_Setting_Item>();
                // Sorts the input into the two groups without changing the items themselves.
                foreach (MMI_Excel2XML.UI_Setting_Item ui in list)
                {
                    if (ui.ct_item_id != null && ui.ct_item_id.Length > 0)
                    {
                        listUpdate.Add(ui);
                    }
                    else
                    {
                        listNew.Add(ui);
                    }
                }

                // Updates run before inserts, and both share this connection so that one rollback
                // covers both.
                update_display_item(conn, listUpdate);
                add_display_item(conn, ct_setting_id, listNew);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Inserts each new display item with seq -1, so inserted rows are not placed in the
        /// numbered sequence. A single command is reused, and its parameters are cleared and
        /// refilled on every pass.
        /// </summary>
        private static void add_display_item(MySql.Data.MySqlClient.MySqlConnection conn, int ct_setting_id, List<MMI_Excel2XML.UI_Setting_Item> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO r_cust_item ");
            sb.Append("(ct_setting_id, seq, cust_id, name_, display_type, display_tree, visible_, group_, display_category, display_name, user_value_l, user_value_r ) ");
            sb.Append("VALUES( ");
            sb.Append("@ct_setting_id,@seq,@cust_id,@name_,@display_type,@display_tree,@visible_,@group_,@display_category,@display_name,@user_value_l,@user_value_r ) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (MMI_Excel2XML.UI_Setting_Item ui in list)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);
                // Every row inserted here gets the same seq of -1. Code that needs order can only
                // use seq for rows numbered elsewhere.
                cmd.Parameters.AddWithValue("@seq", -1);
                cmd.Parameters.AddWithValue("@cust_id", ui.CUST_ID);
                cmd.Parameters.AddWithValue("@name_", ui.name);
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@display_tree", ui.Display_Tree);
                cmd.Parameters.AddWithValue("@visible_", ui.Visible);
                cmd.Parameters.AddWithValue("@group_", ui.Group);
                cmd.Parameters.AddWithValue("@display_category", ui.Display_Category);
                cmd.Parameters.AddWithValue("@display_name", ui.Display_name);
                // The left user value comes from User_Value when User_Values is null. An empty
                // array gives "". Otherwise it takes element 0. For example, ["3","4"] gives left
                // "3".
                cmd.Parameters.AddWithValue("@user_value_l", ui.User_Values == null ? ui.User_Value : (ui.User_Values.Length == 0 ? "" : ui.User_Values[0]));
                // The right value is "" unless User_Values has at least two elements. So ["3"]
                // gives left "3" and right "", and ["3","4"] gives right "4".
                cmd.Parameters.AddWithValue("@user_value_r", ui.User_Values == null ? "" : (ui.User_Values.Length > 1 ? ui.User_Values[1] : ""));

                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Updates the display fields and both user values of existing items, matched by
        /// ct_item_id. It indexes User_Values[0] and [1] directly, so each item needs an array of
        /// at least two elements. A null or shorter array throws, and the caller's transaction is
        /// rolled back.
        /// </summary>
        private static void update_display_item(MySql.Data.MySqlClient.MySqlConnection conn, List<MMI_Excel2XML.UI_Setting_Item> listUpdate)
        {
            // An empty or null list returns before a command is built.
            if (listUpdate == null || listUpdate.Count == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("update r_cust_item set ");
            sb.Append("display_type=@display_type, ");
            sb.Append("display_tree=@display_tree, ");
            sb.Append("visible_=@visible_, ");
            sb.Append("group_=@group_, ");
            sb.Append("user_value_l=@user_value_l, ");
            sb.Append("user_value_r=@user_value_r ");
            sb.Append("where ct_item_id=@ct_item_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (MMI_Excel2XML.UI_Setting_Item ui in listUpdate)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@display_tree", ui.Display_Tree);
                cmd.Parameters.AddWithValue("@visible_", ui.Visible);
                cmd.Parameters.AddWithValue("@group_", ui.Group);
                // This line has no fallback to User_Value, unlike the insert path.
                cmd.Parameters.AddWithValue("@user_value_l", ui.User_Values[0]);
                cmd.Parameters.AddWithValue("@user_value_r", ui.User_Values[1]);
                cmd.Parameters.AddWithValue("@ct_item_id", ui.ct_item_id);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Chooses insert or update for one common item by checking whether project, cust_id and
        /// name_ already have a row. It then calls the list overload with the item in the matching
        /// slot and null in the other.
        /// </summary>
        public static void add_update_common_item(int project_id, MMI_Excel2XML.UI_Setting_Item ui)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            List<MMI_Excel2XML.UI_Setting_Item> list = new List<MMI_Excel2XML.UI_Setting_Item>();
            list.Add(ui);

            // This lookup runs before the transaction that the overload opens, so the
            // insert-or-update decision is made on what the table holds at that moment.
            string sql = "select common_item_id from r_common_item where project_id=" + project_id + " and cust_id='" + escape_sql(ui.CUST_ID) + "' and name_='" + escape_sql(ui.name) + "' ";
            DataTable dt = MySQLUtil.query(sql);
            // No match means insert. One or more matches mean update, and update_common_item
            // repeats the lookup to find the id.
            if (dt.Rows.Count == 0)
            {
                add_update_common_item(project_id, list, null);
            }
            else
            {
                add_update_common_item(project_id, null, list);
            }
        }

        /// <summary>
        /// Creates a common item from an existing customer item, together with review texts, and
        /// returns the new common_item_id. It refuses when the project already has a common item
        /// with the same cust_id and name_.
        /// </summary>
        public static int add_display_description_review(int project_id, int ct_item_id, string display_name_review, string display_description_review)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_display_description_review");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            int newId = -1;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // The (cust_id, name_) pair is taken from the customer item itself, so the check
                // compares the exact pair that the insert below would copy.
                string sql1 = "select common_item_id from r_common_item where project_id=" + project_id + " and (cust_id,name_) in (select cust_id, name_ from r_cust_item where ct_item_id=" + ct_item_id + ")";
                if (MySQLUtil.query(conn, sql1).Rows.Count > 0)
                {
                    throw new Exception("Data duplicated, ct_item_id=" + ct_item_id);
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("insert into r_common_item (project_id, cust_id, name_, display_name, display_description, enum_, display_name_review, display_description_review, lm_user, lm_time) ");
                // The inserted project_id comes from the customer item's own setting, not from the
                // project_id parameter. The parameter only scopes the duplicate check above. If
                // ct_item_id matches no row, the SELECT yields nothing and no row is inserted.
                sb.Append("select (select project_id from r_cust_setting where ct_setting_id=i.ct_setting_id) project_id, cust_id, name_, display_name, display_description, enum_, @display_name_review, @display_description_review, @lm_user, @lm_time from r_cust_item i where ct_item_id=@ct_item_id ");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@display_name_review", display_name_review);
                cmd.Parameters.AddWithValue("@display_description_review", display_description_review);
                cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                cmd.Parameters.AddWithValue("@lm_time", System.DateTime.Now);
                cmd.Parameters.AddWithValue("@ct_item_id", ct_item_id);
                cmd.ExecuteNonQuery();

                // Read on the same connection right after the insert, before anything else could
                // insert and replace the value.
                newId = LAST_INSERT_ID(conn);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }

            return newId;
        }

        /// <summary>
        /// Changes one enum item's value_data. The parent definition row is stamped with the user
        /// and time first, and both statements share one transaction.
        /// </summary>
        public static void update_enum_define_item(string def_id, string seq, string value_data)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("update_enum_define_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                StringBuilder sb = new StringBuilder();
                {
                    // The parent definition is stamped first, so the change shows on the
                    // definition even though only one item's value changed.
                    sb.Append("update r_enum_define set lm_user=@lm_user , lm_time=@lm_time ");
                    sb.Append("where def_id=@def_id ");

                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                    cmd.CommandText = sb.ToString();
                    cmd.Connection = conn;
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                    cmd.Parameters.AddWithValue("@lm_time", System.DateTime.Now);
                    cmd.Parameters.AddWithValue("@def_id", def_id);
                    cmd.ExecuteNonQuery();
                }

                sb = new StringBuilder();
                // The item is found by def_id together with seq. Both arrive as strings and are
                // bound as string parameters, and MySQL converts them for the comparison.
                sb.Append("UPDATE r_enum_define_item SET value_data=@value_data WHERE def_id=@def_id AND seq=@seq ");

                MySql.Data.MySqlClient.MySqlCommand cmd2 = new MySql.Data.MySqlClient.MySqlCommand();
                cmd2.CommandText = sb.ToString();
                cmd2.Connection = conn;
                cmd2.CommandType = System.Data.CommandType.Text;
                cmd2.Parameters.AddWithValue("@value_data", value_data);
                cmd2.Parameters.AddWithValue("@def_id", def_id);
                cmd2.Parameters.AddWithValue("@seq", seq);
                cmd2.ExecuteNonQuery();

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Promotes review texts into the live display_description and display_name columns across
        /// all common items of all projects, in one transaction. Nothing is filtered by project.
        /// </summary>
        public static void update_description_review()
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("update_description_review");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                StringBuilder sb = new StringBuilder();
                {
                    // A row is changed only when its review text is non-empty and differs from the
                    // live text. If the live column is NULL, the "!=" comparison yields NULL and
                    // that row is not matched.
                    sb.Append("update r_common_item set display_description=display_description_review, lm_user=@lm_user , lm_time=@lm_time ");
                    // Rows where the two texts are already equal are skipped, so their lm_user and
                    // lm_time stay as they were.
                    sb.Append("where display_description_review is not null and length(display_description_review)>0 and display_description_review!=display_description ");

                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                    cmd.CommandText = sb.ToString();
                    cmd.Connection = conn;
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                    cmd.Parameters.AddWithValue("@lm_time", System.DateTime.Now);
                    cmd.ExecuteNonQuery();
                }

                sb = new StringBuilder();
                {
                    // Names are handled in a separate statement, so a row can be stamped twice
                    // when both its description and its name change.
                    sb.Append("update r_common_item set display_name=display_name_review, lm_user=@lm_user , lm_time=@lm_time ");
                    sb.Append("where display_name_review is not null and length(display_name_review)>0 and display_name_review!=display_name ");

                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                    cmd.CommandText = sb.ToString();
                    cmd.Connection = conn;
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                    cmd.Parameters.AddWithValue("@lm_time", System.DateTime.Now);
                    cmd.ExecuteNonQuery();
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Stores review texts on one common item without touching the live columns.
        /// update_description_review copies them over later.
        /// </summary>
        public static void update_display_description_review(int common_item_id, string display_name_review, string display_description_review)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("update_display_description_review");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                StringBuilder sb = new StringBuilder();
                // Both review fields are overwritten, even with null or empty values. A null
                // review is passed to the parameter as it is.
                sb.Append("update r_common_item set display_name_review=@display_name_review, display_description_review=@display_description_review, lm_user=@lm_user, lm_time=@lm_time ");
                sb.Append("where common_item_id=@common_item_id ");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@display_name_review", display_name_review);
                cmd.Parameters.AddWithValue("@display_description_review", display_description_review);
                cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                cmd.Parameters.AddWithValue("@lm_time", System.DateTime.Now);
                cmd.Parameters.AddWithValue("@common_item_id", common_item_id);
                cmd.ExecuteNonQuery();

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts the new common items and updates the existing ones under one transaction. Either
        /// list may be null or empty, because each helper returns early in that case.
        /// </summary>
        public static void add_update_common_item(int project_id, List<MMI_Excel2XML.UI_Setting_Item> listNew, List<MMI_Excel2XML.UI_Setting_Item> listUpdate)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // Inserts come first. A failure in either step rolls back both.
                add_common_item(conn, project_id, listNew);
                update_common_item(conn, project_id, listUpdate);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }
                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Inserts each item as a new common item of the project. One command is reused with its
        /// parameters cleared on each pass.
        /// </summary>
        private static void add_common_item(MySql.Data.MySqlClient.MySqlConnection conn, int project_id, List<MMI_Excel2XML.UI_Setting_Item> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO r_common_item  ");
            sb.Append("( project_id, cust_id, name_, supported, display_type, display_name, enum_, unit, display_category, display_description, max_value, min_vaule, lm_user, lm_time) VALUES ");
            sb.Append("(@project_id,@cust_id,@name_,@supported,@display_type,@display_name,@enum_,@unit,@display_category,@display_description,@max_value,@min_vaule,@lm_user,@lm_time) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            // One timestamp for the whole batch, so every row inserted by the call shares the same
            // lm_time.
            DateTime t = System.DateTime.Now;
            foreach (MMI_Excel2XML.UI_Setting_Item ui in list)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@project_id", project_id);
                cmd.Parameters.AddWithValue("@cust_id", ui.CUST_ID);
                cmd.Parameters.AddWithValue("@name_", ui.name);
                cmd.Parameters.AddWithValue("@supported", ui.Supported);
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@display_name", ui.Display_name);
                cmd.Parameters.AddWithValue("@enum_", ui.enum_);
                cmd.Parameters.AddWithValue("@unit", ui.unit);
                cmd.Parameters.AddWithValue("@display_category", ui.Display_Category);
                cmd.Parameters.AddWithValue("@display_description", ui.Display_Description);
                cmd.Parameters.AddWithValue("@max_value", ui.Max);
                cmd.Parameters.AddWithValue("@min_vaule", ui.Min);
                cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                cmd.Parameters.AddWithValue("@lm_time", t);

                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Updates existing common items in two passes. The first pass resolves every item's
        /// common_item_id and throws if any item is missing. Only then does the second pass write,
        /// so a missing item stops the batch before any update runs.
        /// </summary>
        private static void update_common_item(MySql.Data.MySqlClient.MySqlConnection conn, int project_id, List<MMI_Excel2XML.UI_Setting_Item> listUpdate)
        {
            if (listUpdate == null || listUpdate.Count == 0)
            {
                return;
            }

            // 檢查資料是否存在
            foreach (MMI_Excel2XML.UI_Setting_Item ui in listUpdate)
            {
                // An item is found by project, cust_id and name_. If several rows match, the first
                // one returned is used.
                string sql = "SELECT common_item_id FROM r_common_item where project_id=" + project_id + " and cust_id='" + escape_sql(ui.CUST_ID) + "' and name_='" + escape_sql(ui.name) + "' ";
                System.Data.DataTable dt2 = MySQLUtil.query(conn, sql);
                if (dt2.Rows.Count > 0)
                {
                    // The id is stored in the caller's item, in its enable_name field, and is read
                    // back as the WHERE key below. This changes the objects passed in.
                    ui.enable_name = dt2.Rows[0]["common_item_id"].ToString();
                }
                else
                {
                    // Throwing here ends the batch with the missing key in the message, and the
                    // outer transaction rolls back.
                    throw new Exception("data_not_found : " + ui.CUST_ID + "," + ui.name + ", project_id=" + project_id);
                }
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("UPDATE r_common_item SET ");
            sb.Append("supported = @supported, ");
            sb.Append("display_type = @display_type, ");
            sb.Append("display_name = @display_name, ");
            sb.Append("enum_ = @enum_, ");
            sb.Append("unit = @unit, ");
            sb.Append("display_category = @display_category, ");
            sb.Append("display_description = @display_description, ");
            sb.Append("max_value = @max_value, ");
            sb.Append("min_vaule = @min_vaule, ");
            sb.Append("lm_user = @lm_user, ");
            sb.Append("lm_time = @lm_time ");
            sb.Append("WHERE common_item_id = @common_item_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            DateTime t = System.DateTime.Now;
            // The ids gathered above drive the updates. Every row gets the same lm_time t.
            foreach (MMI_Excel2XML.UI_Setting_Item ui in listUpdate)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@supported", ui.Supported);
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@display_name", ui.Display_name);
                cmd.Parameters.AddWithValue("@enum_", ui.enum_);
                cmd.Parameters.AddWithValue("@unit", ui.unit);
                cmd.Parameters.AddWithValue("@display_category", ui.Display_Category);
                cmd.Parameters.AddWithValue("@display_description", ui.Display_Description);
                cmd.Parameters.AddWithValue("@max_value", ui.Max);
                cmd.Parameters.AddWithValue("@min_vaule", ui.Min);
                cmd.Parameters.AddWithValue("@lm_user", _lm_user);
                cmd.Parameters.AddWithValue("@lm_time", t);
                cmd.Parameters.AddWithValue("@common_item_id", ui.enable_name);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the common items of a project, optionally limited to one cust_id. The default ""
        /// means no cust_id filter, and a null cust_id throws at Length.
        /// </summary>
        public static DataTable query_common_item(int project_id, string cust_id = "")
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_common_item(project_id, cust_id);
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("select common_item_id, project_id, cust_id, name_, supported, display_type, display_name, display_name_review, enum_, unit, display_category, display_description, max_value, min_vaule, comm_attr, display_description_review ");
            sb.Append("from r_common_item where project_id=" + project_id);
            // Only a non-empty cust_id adds the filter. The value is escaped and quoted.
            if (cust_id.Length > 0)
            {
                sb.Append(" and cust_id='" + escape_sql(cust_id) + "' ");
            }
            // Casting cust_id to UNSIGNED sorts ids by number, and name_ breaks ties.
            sb.Append(" order by CAST(cust_id AS UNSIGNED) ,name_ ");

            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns key and value pairs of the VOICE_PROMPT_EVENT enum of the project's latest
        /// setting that defines one.
        /// </summary>
        public static DataTable query_voice_prompt_event(int project_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_voice_prompt_event(project_id);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("select key_data,value_data from r_enum_define_item i ");
            sb.Append("where i.def_id = ");
            // An implicit join of definitions and settings restricts candidates to this project's
            // settings.
            sb.Append("(SELECT def_id FROM r_enum_define e, r_cust_setting c ");
            sb.Append("where e.ct_setting_id=c.ct_setting_id ");
            sb.Append("and c.project_id=" + project_id + " and enum_name='VOICE_PROMPT_EVENT' ");
            // "Latest" means the highest ct_setting_id among the settings that own such a
            // definition. Items come back in seq order.
            sb.Append("order by c.ct_setting_id desc limit 1 ) order by seq ");

            return MySQLUtil.query(sb.ToString());
        }

        /// <summary>
        /// Replaces the set of hidden event keys for one pa, eco and enum name. The old rows are
        /// deleted, then one row is inserted per listed id. An empty list leaves the set empty, and
        /// repeated ids are inserted once for each time they appear.
        /// </summary>
        public static void add_part_define_invisible(byte pa, byte eco, string eunum_name, List<byte> listEventId)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_part_define_invisible");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // 移除同一份pa, eco, enum_name的資料
                {
                    // pa and eco are bytes and are concatenated as decimal numbers. The enum name
                    // is escaped and quoted.
                    string[] sqls = new string[] { 
                         "delete from r_part_define_invisible where pa=" + pa + " and eco=" + eco + " and enum_name='" + escape_sql(eunum_name) + "' " 
                    };

                    del_sql(conn, sqls);
                }


                StringBuilder sb = new StringBuilder();
                sb.Append("insert into r_part_define_invisible  ");
                sb.Append("( pa, eco, enum_name, key_data) values ");
                sb.Append("(@pa,@eco,@enum_name,@key_data) ");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;


                // The inserts run after the delete on the same connection, so the new set fully
                // replaces the old one within the transaction.
                foreach (byte evt in listEventId)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@pa", pa);
                    cmd.Parameters.AddWithValue("@eco", eco);
                    cmd.Parameters.AddWithValue("@enum_name", eunum_name);
                    cmd.Parameters.AddWithValue("@key_data", evt);

                    cmd.ExecuteNonQuery();
                }
                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Returns the hidden enum keys for a mapping, found through the mapping's pa and eco pair.
        /// A mapping id with no row yields an empty table.
        /// </summary>
        public static DataTable query_invisible_define_by_part(int mapping_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_invisible_define_by_part(mapping_id);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("select enum_name,key_data from r_part_define_invisible where (pa,eco) in ");
            sb.Append("(select pa,eco from r_mapping_info where mapping_id=" + mapping_id + ") ");
            sb.Append("order by enum_name,key_data ");

            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// 查詢 code image 使用的次數
        /// </summary>
        public static Dictionary<string, int> query_code_image_using_count(List<int> list_mapping_id)
        {
            // Counts, for each image name, how many distinct code images are linked to the given
            // mappings.
            Dictionary<string, int> ret = new Dictionary<string, int>();

            StringBuilder sb = new StringBuilder();

            // The inner DISTINCT counts a code image once even when several listed mappings link
            // it. For example, if mappings 3 and 4 both link code 10 (MCU_CODE) and mapping 4 also
            // links code 11 (MCU_CODE), the result is MCU_CODE → 2.
            sb.Append("select img_name,count(*) count from ( ");
            sb.Append("SELECT distinct c.code_id,img_name ");
            sb.Append("FROM r_mapping_info m,r_mapping_info_cm cm,r_code_image c ");
            sb.Append("where m.mapping_id in " + MySQLUtil.convertToIN(list_mapping_id) + " ");
            sb.Append("and m.mapping_id=cm.mapping_id and cm.code_id=c.code_id ");
            sb.Append(") t group by img_name ");

            foreach (System.Data.DataRow dr in MySQLUtil.query(sb.ToString()).Rows)
            {
                string img_name = dr["img_name"].ToString();
                // Each image name appears once after GROUP BY, so the indexer sets each key once.
                ret[img_name] = Convert.ToInt32(dr["count"]);
            }

            return ret;
        }
        /// <summary>
        /// Stores an XML file and the mapping row that points at it, in one transaction. On failure
        /// only a rollback error is logged before the original exception is rethrown.
        /// </summary>
        public static void add_mapping_info(ImageXmlMapping.MappingItem mi, byte[] file_data)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_mapping_info");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // The file row must be inserted immediately before add_mapping_fin, because that
                // insert reads the file's id through LAST_INSERT_ID() inside its SQL.
                add_xml_file_data(conn, mi.xml_filename, file_data);
                add_mapping_fin(conn, mi);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Inserts a mapping row built from a MappingItem. Its xml_file_id comes from MySQL's
        /// LAST_INSERT_ID() on this connection, which is the id of the r_xml_file row just
        /// inserted.
        /// </summary>
        private static void add_mapping_fin(MySql.Data.MySqlClient.MySqlConnection conn, ImageXmlMapping.MappingItem mi)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_mapping_info (pa, eco, pa_name, eco_name, mcu_version, dsp_version, dha_version, xml_filename, time_stamp, xml_file_id) ");
            // LAST_INSERT_ID() is evaluated by the server here, not read through the C# helper, so
            // no round trip separates the two inserts.
            sb.Append(" values ( @pa, @eco, @pa_name, @eco_name, @mcu_version, @dsp_version, @dha_version, @xml_filename, @time_stamp, LAST_INSERT_ID()) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@pa", mi.PA);
            cmd.Parameters.AddWithValue("@eco", mi.ECO);
            cmd.Parameters.AddWithValue("@pa_name", mi.PA_NAME);
            cmd.Parameters.AddWithValue("@eco_name", mi.ECO_NAME);

            cmd.Parameters.AddWithValue("@mcu_version", mi.mcu_version_info);
            cmd.Parameters.AddWithValue("@dsp_version", mi.dsp_version_info);
            cmd.Parameters.AddWithValue("@dha_version", mi.dha_version_info);
            cmd.Parameters.AddWithValue("@xml_filename", mi.xml_filename);
            cmd.Parameters.AddWithValue("@time_stamp", mi.time_stamp);

            cmd.ExecuteNonQuery();
        }
        private static void add_xml_file_data(MySql.Data.MySqlClient.MySqlConnection conn, string filename, byte[] file_data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_xml_file (file_name, file_data) values (@file_name, @file_data)");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@file_name", filename);
            cmd.Parameters.AddWithValue("@file_data", file_data);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns true when the project already has a setting of the same type with the same
        /// image_version. There is no IS_HTTP branch.
        /// </summary>
        public static bool is_exist_image_version(R_CUST_SETTING rcs)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id, project_id, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, lm_time, is_active, image_version, setting_type ");
            sb.Append("from r_cust_setting ");
            sb.Append("where project_id=" + rcs.project_id + " ");
            // setting_type is an enum, and its name, such as CT, is concatenated into the quotes.
            sb.Append("and setting_type='" + rcs.setting_type + "' ");
            sb.Append("and image_version='" + escape_sql(rcs.image_version) + "' ");

            DataTable dt1 = MySQLUtil.query(sb.ToString());
            return dt1.Rows.Count > 0;
        }

        /// <summary>
        /// Returns true when any setting of the project, of any type and in any active state,
        /// already uses this dsp_tbl_version number.
        /// </summary>
        public static bool is_exist_dsp_setting(R_CUST_SETTING rcs)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id, project_id, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, lm_time, is_active ");
            sb.Append("from r_cust_setting ");
            sb.Append("where project_id=" + rcs.project_id + " ");
            sb.Append("and dsp_tbl_version=" + rcs.dsp_tbl_version + " ");

            DataTable dt1 = MySQLUtil.query(sb.ToString());
            return dt1.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when the project already has a setting with the same three-part customer
        /// version. This is the same key that clear_cust_setting_active uses for CT settings.
        /// </summary>
        public static bool is_exist_cust_setting(R_CUST_SETTING rcs)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.is_exist_cust_setting(rcs);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id, project_id, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, lm_time, is_active ");
            sb.Append("from r_cust_setting ");
            sb.Append("where project_id=" + rcs.project_id + " ");
            sb.Append("and cust_version=" + rcs.cust_version + " ");
            sb.Append("and cust_sub_version=" + rcs.cust_sub_version + " ");
            sb.Append("and cust_sub2_version=" + rcs.cust_sub2_version + " ");

            DataTable dt1 = MySQLUtil.query(sb.ToString());
            return dt1.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when a code image with the same name and version exists for the project.
        /// For CUST_DEFAULT, DSP_CODE and DHA_CODE, optional_data must match as well.
        /// </summary>
        public static bool is_exist_code_image(int project_id, ImageName img_name, string image_version, string optional_data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT code_id FROM r_code_image ");
            sb.Append("where project_id=" + project_id + " and img_name='" + img_name + "' ");
            sb.Append("and image_version='" + escape_sql(image_version) + "' ");

            // For the other image kinds, optional_data is not part of the identity, so two uploads
            // that differ only there count as the same image.
            if (img_name == ImageName.CUST_DEFAULT || img_name == ImageName.DSP_CODE || img_name == ImageName.DHA_CODE)
            {
                sb.Append("and optional_data='" + escape_sql(optional_data) + "' ");
            }

            DataTable dt1 = MySQLUtil.query(sb.ToString());
            return dt1.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when a mapping already joins this project, part and setting.
        /// </summary>
        public static bool is_exist_mapping_info(R_MAPPING_INFO mi)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT mapping_id FROM r_mapping_info ");
            sb.Append("where project_id=" + mi.project_id + " ");
            sb.Append("and part_id=" + mi.part_id + " ");
            sb.Append("and ct_setting_id=" + mi.ct_setting_id + " ");

            DataTable dt1 = MySQLUtil.query(sb.ToString());
            return dt1.Rows.Count > 0;
        }



        /// <summary>
        /// Returns true when any mapping links this code image. del_code_image removes only the
        /// image row and leaves such links in place.
        /// </summary>
        public static bool is_using_code_image(int code_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select mapping_id from r_mapping_info_cm where code_id=" + code_id + " ");
            return MySQLUtil.query(sb.ToString()).Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when the setting takes part in any CDM reference, either as the owning CDM
        /// or as a referenced CT or DP setting.
        /// </summary>
        public static bool is_using_setting(int ct_setting_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id from r_cust_cdm_sm where ct_setting_id=" + ct_setting_id + " or ref_ct_setting_id=" + ct_setting_id + " ");
            return MySQLUtil.query(sb.ToString()).Rows.Count > 0;
        }

        /// <summary>
        /// Returns true when any mapping row points at this setting.
        /// </summary>
        public static bool is_using_setting_cdm(int ct_setting_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT mapping_id FROM r_mapping_info where ct_setting_id=" + ct_setting_id + " ");
            return MySQLUtil.query(sb.ToString()).Rows.Count > 0;
        }


        /// <summary>
        /// Follows mapping → setting → linked image files and returns the data of the file with the
        /// given name. It throws when nothing matches, and if several files share the name it takes
        /// the first row returned.
        /// </summary>
        public static byte[] query_image_by_mapping(int mapping_id, string img_name)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select img_data from r_img_file where img_file_id in ");
            sb.Append("( select img_file_id from r_cust_img_fm where ct_setting_id = (select ct_setting_id from r_mapping_info where mapping_id=" + mapping_id + ") ");
            sb.Append(") and img_name='" + escape_sql(img_name) + "' ");
            DataTable dt = MySQLUtil.query(sb.ToString());
            if (dt.Rows.Count == 0)
            {
                // The message carries both keys, so a caller can tell which lookup failed.
                throw new Exception("image_not_found, mapping_id=" + mapping_id + ", img_name=" + img_name);
            }

            return (byte[])dt.Rows[0]["img_data"];

        }
        /// <summary>
        /// Returns the same rows as query_image(int), as a table, with no IS_HTTP branch.
        /// </summary>
        public static DataTable query_image2(int ct_setting_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select f.img_file_id, img_name, img_data from r_cust_img_fm fm, r_img_file f ");
            sb.Append("where fm.ct_setting_id=" + ct_setting_id + " ");
            sb.Append("and fm.img_file_id=f.img_file_id ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns all image files linked to a setting, keyed by image name.
        /// </summary>
        public static Dictionary<string, byte[]> query_image(int ct_setting_id)
        {
            // Created before the IS_HTTP branch, but the HTTP path returns the web client's
            // dictionary instead.
            Dictionary<string, byte[]> dic = new Dictionary<string, byte[]>();
            if (IS_HTTP)
            {
                return MMIWebClient.query_images(ct_setting_id);
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("select f.img_file_id, img_name, img_data from r_cust_img_fm fm, r_img_file f ");
            sb.Append("where fm.ct_setting_id=" + ct_setting_id + " ");
            sb.Append("and fm.img_file_id=f.img_file_id ");

            foreach (DataRow dr in MySQLUtil.query(sb.ToString()).Rows)
            {
                string img_name = dr["img_name"].ToString();
                // If two linked files share a name, the one read later overwrites the earlier one
                // in the dictionary.
                dic[img_name] = (byte[])dr["img_data"];
            }
            return dic;
        }

        /// <summary>
        /// Returns the data of one named image file of a setting. It throws data_not_found when the
        /// setting has no file with that enum name.
        /// </summary>
        public static byte[] query_image(int ct_setting_id, ImageName imgName)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_image(ct_setting_id, imgName);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select f.img_file_id, img_name, img_data from r_cust_img_fm fm, r_img_file f ");
            sb.Append("where fm.ct_setting_id=" + ct_setting_id + " ");
            sb.Append("and fm.img_file_id=f.img_file_id ");
            sb.Append("and f.img_name='" + imgName + "' ");

            DataTable dt = MySQLUtil.query(sb.ToString());

            if (dt.Rows.Count > 0)
            {
                return (byte[])dt.Rows[0]["img_data"];
            }
            throw new Exception("data_not_found, ct_setting_id=" + ct_setting_id + ", imgName=" + imgName);
        }

        /// <summary>
        /// Counts mappings of a project grouped by one version column, such as how many use each
        /// mcu_version value.
        /// </summary>
        public static DataTable query_mapping_info_summary_code(int project_id, string code_column)
        {
            // code_column is inserted as a column name, not as a value, so only these three exact
            // names are accepted. Anything else throws not_support.
            if (code_column.Equals("mcu_version") == false && code_column.Equals("dsp_version") == false && code_column.Equals("dha_version") == false)
            {
                throw new Exception("not_support=" + code_column);
            }

            StringBuilder sb = new StringBuilder();
            // The count column is aliased "count", and callers read it by that name.
            sb.Append("SELECT " + code_column + ", count(*) count ");
            sb.Append("FROM r_mapping_info ");
            sb.Append("where project_id=" + project_id + " ");
            sb.Append("group by " + code_column + " order by " + code_column + " ");

            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Counts mappings per part, identified by part_id, pa, eco and pa_name, in pa then eco
        /// order.
        /// </summary>
        public static DataTable query_mapping_info_summary(int project_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select part_id,pa,eco,pa_name,count(*) count ");
            sb.Append("from r_mapping_info ");
            sb.Append("where project_id=" + project_id + " ");
            sb.Append("group by part_id,pa,eco,pa_name ");
            sb.Append("order by pa,eco ");

            return MySQLUtil.query(sb.ToString());

        }
        /// <summary>
        /// Loads one mapping row into an R_MAPPING_INFO. It throws when the id does not exist.
        /// Linked code ids and items are not loaded here.
        /// </summary>
        public static R_MAPPING_INFO query_mapping_info(int mapping_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_mapping_info(mapping_id);
            }


            StringBuilder sb = new StringBuilder();
            sb.Append("select mapping_id, ct_setting_id, project_id, part_id, pa, eco, pa_name, eco_name, cust_data_version, dsp_param_version, mcu_version, dsp_version, dha_version, audio_data_version, mp_data_version, ha_parameter_version, time_stamp, lm_user, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, is_active ");
            sb.Append("from r_mapping_info ");
            sb.Append("where mapping_id=" + mapping_id + " ");

            DataTable dt = MySQLUtil.query(sb.ToString());
            if (dt.Rows.Count == 0)
            {
                // An unknown id raises an error instead of returning an empty object.
                throw new Exception("mapping_info_not_found," + mapping_id);
            }

            DataRow dr = dt.Rows[0];
            R_MAPPING_INFO mi = new R_MAPPING_INFO();
            mi.mapping_id = Convert.ToInt32(dr["mapping_id"]);
            mi.ct_setting_id = Convert.ToInt32(dr["ct_setting_id"]);
            mi.project_id = Convert.ToInt32(dr["project_id"]);
            mi.part_id = Convert.ToInt32(dr["part_id"]);
            mi.pa = Convert.ToInt32(dr["pa"]);
            mi.eco = Convert.ToInt32(dr["eco"]);
            mi.cust_data_version = dr["cust_data_version"].ToString();
            mi.dsp_param_version = dr["dsp_param_version"].ToString();
            mi.audio_data_version = dr["audio_data_version"].ToString();
            mi.mp_data_version = dr["mp_data_version"].ToString();
            mi.ha_parameter_version = dr["ha_parameter_version"].ToString();
            mi.pa_name = dr["pa_name"].ToString();
            mi.eco_name = dr["eco_name"].ToString();

            mi.mcu_version = dr["mcu_version"].ToString();
            mi.dsp_version = dr["dsp_version"].ToString();
            mi.dha_version = dr["dha_version"].ToString();

            // time_stamp is copied as text. lm_time is selected as formatted text but is not
            // copied into the object.
            mi.time_stamp = dr["time_stamp"].ToString();
            mi.lm_user = dr["lm_user"].ToString();
            mi.is_active = dr["is_active"].ToString();

            return mi;
        }

        /// <summary>
        /// Returns the distinct display template names used by the project's CDM settings, sorted.
        /// </summary>
        public static List<string> query_display_template_name(int project_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_display_template_name(project_id);
            }
            DataTable dt = MySQLUtil.query("SELECT distinct display_template_name FROM r_cust_setting where project_id=" + project_id + " and setting_type='CDM' order by display_template_name ");
            List<string> ret = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(dr["display_template_name"].ToString());
            }
            return ret;
        }
        /// <summary>
        /// Returns the distinct values of one caller-named column of the project's mappings,
        /// sorted.
        /// </summary>
        public static List<string> query_mapping_info_key_item(int project_id, string column_name)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_mapping_info_key_item(project_id, column_name);
            }
            // The name is wrapped in backticks with any inner backtick doubled, so the whole text
            // is read as one identifier. For example, pa_name becomes `pa_name`, and a`b becomes
            // `a``b`.
            string quoted_column = "`" + column_name.Replace("`", "``") + "`";
            DataTable dt = MySQLUtil.query("SELECT distinct " + quoted_column + " item FROM r_mapping_info where project_id=" + project_id + " order by " + quoted_column + " ");
            List<string> ret = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(dr["item"].ToString());
            }
            return ret;
        }
        /// <summary>
        /// Lists mappings joined with their settings, filtered by the caller's criteria, newest
        /// first. An empty string skips that filter, and a null string throws at Length.
        /// </summary>
        public static DataTable query_mapping_info_list(int project_id, string pa_name, string cust_data_version, string dsp_param_version, string mcu_version, string dsp_version, string display_template_name, bool is_active)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_mapping_info_list(project_id, pa_name, cust_data_version, dsp_param_version, mcu_version, dsp_version, display_template_name, is_active);
            }


            StringBuilder sb = new StringBuilder();
            // pa and eco are shown as hexadecimal text with a 0x prefix. For example, 26 becomes
            // "0x1A".
            sb.Append("SELECT mapping_id,m.ct_setting_id,m.project_id,part_id,concat('0x',hex(pa)) pa, concat('0x',hex(eco)) eco,pa_name,eco_name,mcu_version,dsp_version,dha_version,time_stamp,m.lm_user,DATE_FORMAT(m.lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, ");
            sb.Append(" cust_data_version cust_data_image_version, dsp_param_version dsp_param_image_version, ");
            sb.Append(" display_template_name, audio_data_version, mp_data_version, ha_parameter_version, m.is_active ");
            sb.Append(" FROM r_mapping_info m, r_cust_setting c ");
            sb.Append(" WHERE m.project_id = " + project_id + " ");
            sb.Append(" and m.ct_setting_id = c.ct_setting_id ");
            // Each text filter matches a substring through LIKE '%…%'. The value is escaped first.
            if (pa_name.Length > 0)
            {
                sb.Append(" and m.pa_name like '%" + escape_sql(pa_name) + "%' ");
            }
            if (cust_data_version.Length > 0)
            {
                sb.Append(" and m.cust_data_version like '%" + escape_sql(cust_data_version) + "%' ");
            }
            if (dsp_param_version.Length > 0)
            {
                sb.Append(" and m.dsp_param_version like '%" + escape_sql(dsp_param_version) + "%' ");
            }
            if (mcu_version.Length > 0)
            {
                sb.Append(" and m.mcu_version like '%" + escape_sql(mcu_version) + "%' ");
            }
            if (dsp_version.Length > 0)
            {
                sb.Append(" and m.dsp_version like '%" + escape_sql(dsp_version) + "%' ");
            }
            if (display_template_name.Length > 0)
            {
                sb.Append(" and display_template_name like '%" + escape_sql(display_template_name) + "%' ");
            }
            // false does not mean inactive only. It means no filter on is_active at all.
            if (is_active)
            {
                sb.Append(" and m.is_active='Y' ");
            }
            sb.Append(" ORDER BY m.lm_time DESC ");

            return MySQLUtil.query(sb.ToString());
        }

        /// <summary>
        /// Lists all parts together with their project's image_version_prj, ordered by project, pa
        /// and eco. A part whose project row is missing is left out by the join.
        /// </summary>
        public static DataTable query_part_no()
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_part_no();
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT part_id, pn.project_id,pa, eco, part_name, eco_name, package_type, flash_size, led_number , image_version_prj ");
            sb.Append("FROM c_part_no pn, c_project pj where pn.project_id=pj.project_id ");
            sb.Append("order by project_id,pa,eco ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns one part by id, without the project join, so image_version_prj is not included.
        /// </summary>
        public static DataTable query_part_no(int part_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_part_no(part_id);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select part_id, project_id, pa, eco, part_name, eco_name, package_type from c_part_no where part_id=" + part_id + " ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns the parts of one project. There is no IS_HTTP branch.
        /// </summary>
        public static DataTable query_part_no_by_project(int project_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select part_id, project_id, pa, eco, part_name, eco_name, package_type from c_part_no where project_id=" + project_id + " ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Reads the LED3_STATUS_REPEAT items from the definition stored under ct_setting_id 0.
        /// value_data is renamed to led_status and key_text to is_repeat.
        /// </summary>
        public static DataTable query_define_enum_ledv3_repeat_status()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select value_data led_status, key_text is_repeat from r_enum_define_item ");
            sb.Append("where def_id= ( SELECT def_id FROM r_enum_define where ct_setting_id=0 and enum_name='LED3_STATUS_REPEAT') order by seq ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns every enum item of a setting. If the setting has no VOICE_PROMPT_EVENT
        /// definition, the items of the newest such definition in the same project are appended to
        /// the result. Nothing is written to the database.
        /// </summary>
        public static DataTable query_cust_define_enum(int ct_setting_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_cust_define_enum(ct_setting_id);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT enum_name, key_data, value_data, key_text FROM r_enum_define d, r_enum_define_item i ");
            sb.Append("where d.ct_setting_id=" + ct_setting_id + " and d.def_id=i.def_id order by d.def_id,seq ");

            DataTable dt = MySQLUtil.query(sb.ToString());

            // 檢查是否有記錄 VOICE_PROMPT_EVENT 資訊, 如果沒有則需要去最新版的相關資訊來寫入
            bool exist_ = false;

            // One matching row is enough, so the scan stops at the first hit.
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["enum_name"].ToString().Equals(DB2XML.VOICE_PROMPT_EVENT))
                {
                    exist_ = true;
                    break;
                }
            }

            // The fallback query runs only when the setting lacks the enum, so a setting with its
            // own definition keeps its own values.
            if (!exist_)
            {
                StringBuilder sb2 = new StringBuilder();
                // The enum name is a constant in the select list, so the appended rows carry the
                // expected name even though they come from another setting's definition.
                sb2.Append("SELECT 'VOICE_PROMPT_EVENT' enum_name, key_data, value_data, key_text FROM r_enum_define_item ");
                sb2.Append("where def_id = ( ");
                sb2.Append("select e.def_id ");
                sb2.Append("from r_cust_setting s, r_enum_define e ");
                sb2.Append("where project_id = (select project_id from r_cust_setting where ct_setting_id = " + ct_setting_id + ") ");
                sb2.Append("and s.ct_setting_id = e.ct_setting_id ");
                sb2.Append("and enum_name = '" + DB2XML.VOICE_PROMPT_EVENT + "' ");
                sb2.Append("order by s.ct_setting_id desc limit 1 ");
                sb2.Append(") order by def_id, seq ");

                // The new rows are added to the same table, after all of the setting's own rows.
                foreach (DataRow dr2 in MySQLUtil.query(sb2.ToString()).Rows)
                {
                    DataRow drNew = dt.NewRow();
                    drNew["enum_name"] = dr2["enum_name"];
                    drNew["key_data"] = dr2["key_data"];
                    drNew["value_data"] = dr2["value_data"];
                    drNew["key_text"] = dr2["key_text"];
                    dt.Rows.Add(drNew);
                }
            }

            return dt;
        }
        /// <summary>
        /// Returns the CT and DP settings that a CDM setting references, with their types.
        /// </summary>
        public static DataTable query_ref_setting(int ct_setting_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_ref_setting(ct_setting_id);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select ref_ct_setting_id, ref_setting_type from r_cust_cdm_sm where ct_setting_id=" + ct_setting_id + " ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns every item of a setting in seq order. It adds an empty remark column that
        /// callers can fill in.
        /// </summary>
        public static DataTable query_cust_item(int ct_setting_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_cust_item(ct_setting_id);
            }
            StringBuilder sb = new StringBuilder();
            // The remark column is selected as an empty literal, so it exists in the DataTable but
            // not in r_cust_item.
            sb.Append("select '' as remark, ct_item_id, ct_setting_id, seq, supported, cust_id, display_tree, category, display_category, data_type, display_type, name_, display_name, width, default_value, help_, enum_, visible_, dimension, unit, display_description, description_, max_value, min_vaule, group_, user_value_l, user_value_r ");
            sb.Append("from r_cust_item where ct_setting_id=" + ct_setting_id + " order by seq ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns the visible projects. A project_id of 0, the default, returns all of them, and a
        /// positive id narrows the result to that project.
        /// </summary>
        public static DataTable query_project(byte project_id = 0)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_project(project_id);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT project_id, project_name, image_version_prj FROM c_project where is_visible='Y' ");
            // project_id is a byte, so only ids from 1 to 255 can be filtered.
            if (project_id > 0)
            {
                sb.Append(" and project_id=" + project_id + " ");
            }
            sb.Append(" order by project_name ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns one setting together with its project's name and image_version_prj. A setting
        /// whose project row is missing returns an empty table because of the join.
        /// </summary>
        public static DataTable query_cust_setting(int ct_setting_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_cust_setting(ct_setting_id);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id, cs.project_id, project_name, image_version_prj, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, is_active, setting_type, display_template_name, image_version ");
            sb.Append("from r_cust_setting  cs, c_project p ");
            sb.Append("where cs.project_id=p.project_id ");
            sb.Append("and ct_setting_id=" + ct_setting_id + " ");
            sb.Append("order by lm_time desc");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Lists images from one of two sources, chosen by image_name. CUST_DEFAULT, DSP_PARAM and
        /// CDM are read from r_cust_setting. MCU_CODE, DSP_CODE, DHA_CODE, AUDIO_DATA, HA_Parameter
        /// and MP_DATA are read from r_code_image. Only projects marked visible are included.
        /// </summary>
        public static DataTable query_all_image(string date_from, string date_to, int project_id, string comment, string image_name)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_all_image(date_from, date_to, project_id, comment, image_name);
            }
            StringBuilder sb = new StringBuilder();

            // These three names are kinds of setting, not code images, so they are looked up by
            // setting type.
            if (image_name.Equals(ImageName.CUST_DEFAULT.ToString())
                || image_name.Equals(ImageName.DSP_PARAM.ToString())
                || image_name.Equals(WeldaRex.mmi_db.dao.R_CUST_SETTING.SettingType.CDM.ToString()))
            {
                // The image name is mapped to a setting_type: CUST_DEFAULT → CT, DSP_PARAM → DP,
                // and CDM stays CDM.
                string setting_type = image_name;

                if (setting_type.Equals(ImageName.CUST_DEFAULT.ToString()))
                {
                    setting_type = WeldaRex.mmi_db.dao.R_CUST_SETTING.SettingType.CT.ToString();
                }
                else if (setting_type.Equals(ImageName.DSP_PARAM.ToString()))
                {
                    setting_type = WeldaRex.mmi_db.dao.R_CUST_SETTING.SettingType.DP.ToString();
                }

                // The reverse mapping turns setting_type back into an img_name for display: DP →
                // DSP_PARAM, CDM → DISPLAY_TREE, and any other type → CUST_DEFAULT.
                sb.Append("select ct_setting_id, '' as code_id, cs.project_id, project_name,  if(setting_type='DP','DSP_PARAM', if(setting_type='CDM', 'DISPLAY_TREE' ,'CUST_DEFAULT'))  as img_name,  image_version, dsp_tbl_version, '' as optional_data, comment_text, param_num, lm_user, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, is_active, setting_type, display_template_name , '' as file_name ");
                sb.Append("from r_cust_setting  cs, c_project p  ");
                sb.Append("where cs.project_id=p.project_id ");
                sb.Append("and p.is_visible='Y' ");
                if (project_id > 0)
                {
                    sb.Append("and cs.project_id=" + project_id + " ");
                }
                // The dates are day strings in year-month-day form. Adding _00:00:00 and _23:59:59
                // makes the range include all of both end days. Both strings must be non-empty, or
                // no date filter is applied.
                if (date_from.Length > 0 && date_to.Length > 0)
                {
                    sb.Append("and cs.lm_time between STR_TO_DATE('" + escape_sql(date_from) + "_00:00:00','%Y-%m-%d_%H:%i:%S') and STR_TO_DATE('" + escape_sql(date_to) + "_23:59:59','%Y-%m-%d_%H:%i:%S')");
                }
                if (comment.Length > 0)
                {
                    sb.Append("and cs.comment_text like '%" + escape_sql(comment) + "%'");
                }
                // setting_type here always comes from the mapping above, never straight from the
                // caller.
                if (setting_type.Length > 0)
                {
                    sb.Append(" and setting_type='" + setting_type + "' ");
                }
                sb.Append("order by lm_time desc ");
            }
            else if (image_name.Equals(FileSystemTable.ImageName.MCU_CODE.ToString())
                || image_name.Equals(FileSystemTable.ImageName.DSP_CODE.ToString())
                || image_name.Equals(FileSystemTable.ImageName.DHA_CODE.ToString())
                || image_name.Equals(FileSystemTable.ImageName.AUDIO_DATA.ToString())
                || image_name.Equals(FileSystemTable.ImageName.HA_Parameter.ToString())
                || image_name.Equals(FileSystemTable.ImageName.MP_DATA.ToString()))
            {
                // The code-image select lines up its columns with the setting branch, using blank
                // literals for the fields a code image lacks.
                sb.Append("select '' as ct_setting, code_id, c.project_id, project_name, img_name, image_version, '' as dsp_tbl_version, optional_data, comment_text, '' as param_num, lm_user, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, '' as is_active, '' as setting_type, '' as display_template_name, file_name ");
                sb.Append("from r_code_image c, c_project p where c.project_id=p.project_id ");
                sb.Append("and p.is_visible='Y' ");
                if (project_id > 0)
                {
                    sb.Append("and c.project_id=" + project_id + " ");
                }
                if (comment.Length > 0)
                {
                    sb.Append("and c.comment_text like '%" + escape_sql(comment) + "%'");
                }
                if (date_from.Length > 0 && date_to.Length > 0)
                {
                    sb.Append("and c.lm_time between STR_TO_DATE('" + escape_sql(date_from) + "_00:00:00','%Y-%m-%d_%H:%i:%S') and STR_TO_DATE('" + escape_sql(date_to) + "_23:59:59','%Y-%m-%d_%H:%i:%S')");
                }
                if (image_name.Length > 0)
                {
                    sb.Append(" and img_name='" + image_name + "' ");
                }
                sb.Append("order by lm_time desc ");
            }

            try
            {
                DataTable dt1 = MySQLUtil.query(sb.ToString());

                // For CDM rows, the image_version shown is replaced by the image_version of the CT
                // setting that each CDM references.
                if (image_name.Equals(WeldaRex.mmi_db.dao.R_CUST_SETTING.SettingType.CDM.ToString()))
                {
                    if (dt1.Rows.Count > 0)
                    {
                        // The first row's project is used for the lookup only when a project
                        // filter was given, and in that case every row belongs to that project.
                        int project_id2 = Convert.ToInt32(dt1.Rows[0]["project_id"]);

                        sb = new StringBuilder();
                        sb.Append("SELECT d.ct_setting_id, (select image_version from r_cust_setting where ct_setting_id = r.ref_ct_setting_id) cust_image_version ");
                        sb.Append("FROM r_cust_setting d, r_cust_cdm_sm r ");
                        sb.Append("where d.setting_type = 'CDM' ");
                        sb.Append("and d.ct_setting_id = r.ct_setting_id ");
                        sb.Append("and r.ref_setting_type = 'CT' ");
                        // With project_id 0, no project filter is added, so the lookup covers the
                        // CDM references of all projects.
                        if (project_id > 0)
                        {
                            sb.Append("and d.project_id = " + project_id2 + " ");
                        }

                        DataTable dt2 = MySQLUtil.query(sb.ToString());
                        Dictionary<string, string> dic_image_version = new Dictionary<string, string>();
                        foreach (DataRow dr in dt2.Rows)
                        {
                            dic_image_version[dr["ct_setting_id"].ToString()] = dr["cust_image_version"].ToString();
                        }

                        // A CDM row without a CT reference keeps its own image_version.
                        foreach (DataRow dr in dt1.Rows)
                        {
                            string ct_setting_id2 = dr["ct_setting_id"].ToString();
                            if (dic_image_version.ContainsKey(ct_setting_id2))
                            {
                                dr["image_version"] = dic_image_version[ct_setting_id2];
                            }
                        }
                    }
                }

                return dt1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists settings filtered by project name, date range, comment, active state and type,
        /// newest first. Each empty string skips its filter.
        /// </summary>
        public static DataTable query_cust_setting(string date_from, string date_to, string project_name, string comment, bool isOnlyActive, string setting_type)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_cust_setting(date_from, date_to, project_name, comment, isOnlyActive, setting_type);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id, cs.project_id, project_name, image_version_prj, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, is_active, setting_type, display_template_name, image_version ");
            sb.Append("from r_cust_setting  cs, c_project p ");
            sb.Append("where cs.project_id=p.project_id ");
            sb.Append("and p.is_visible='Y' ");
            // The project is matched by exact name here, unlike query_all_image, which matches by
            // id.
            if (project_name.Length > 0)
            {
                sb.Append("and project_name='" + escape_sql(project_name) + "' ");
            }
            if (date_from.Length > 0 && date_to.Length > 0)
            {
                sb.Append("and cs.lm_time between STR_TO_DATE('" + escape_sql(date_from) + "_00:00:00','%Y-%m-%d_%H:%i:%S') and STR_TO_DATE('" + escape_sql(date_to) + "_23:59:59','%Y-%m-%d_%H:%i:%S')");
            }
            if (comment.Length > 0)
            {
                sb.Append("and cs.comment_text like '%" + escape_sql(comment) + "%'");
            }
            if (isOnlyActive)
            {
                sb.Append(" and cs.is_active='Y' ");
            }
            if (setting_type.Length > 0)
            {
                sb.Append(" and setting_type='" + escape_sql(setting_type) + "' ");
            }
            sb.Append("order by lm_time desc");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns the per-item overrides stored for a mapping.
        /// </summary>
        public static DataTable query_mapping_info_item(int mapping_id)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_mapping_info_item(mapping_id);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT cust_id, name_, visible_, user_value_l, user_value_r FROM r_mapping_info_item where mapping_id=" + mapping_id + "  ");
            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Returns the code images linked to a mapping, each converted by to_image_info. The binary
        /// data is included only when has_img_data is true.
        /// </summary>
        public static List<ReadImageFile.ImageInfo> query_code_images_by_mapping(int mapping_id, bool has_img_data = false)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_code_images_by_mapping(mapping_id, has_img_data);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select code_id, project_id, img_name, image_version, optional_data, comment_text, lm_user, lm_time, file_name ");
            // The blob column is selected only on request, so listings without it stay small.
            // to_image_info checks whether the column is present.
            if (has_img_data)
            {
                sb.Append(" ,img_data ");
            }
            sb.Append("from r_code_image where code_id in (SELECT code_id FROM r_mapping_info_cm where mapping_id=" + mapping_id + ")  ");
            DataTable dt = MySQLUtil.query(sb.ToString());
            List<ReadImageFile.ImageInfo> ret = new List<ReadImageFile.ImageInfo>();
            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(to_image_info(dr));
            }
            return ret;
        }

        /// <summary>
        /// Returns the same rows as query_code_images_by_mapping, as a raw table, with no IS_HTTP
        /// branch.
        /// </summary>
        public static DataTable query_code_images_by_mapping2(int mapping_id, bool has_img_data = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select code_id, project_id, img_name, image_version, optional_data, comment_text, lm_user, lm_time, file_name ");
            if (has_img_data)
            {
                sb.Append(" ,img_data ");
            }
            sb.Append("from r_code_image where code_id in (SELECT code_id FROM r_mapping_info_cm where mapping_id=" + mapping_id + ")  ");
            DataTable dt = MySQLUtil.query(sb.ToString());
            return dt;
        }
        /// <summary>
        /// Loads one code image by id and throws when it is missing. has_img_data adds both blob
        /// columns.
        /// </summary>
        public static ReadImageFile.ImageInfo query_code_images(int code_id, bool has_img_data = false)
        {
            if (IS_HTTP)
            {
                return MMIWebClient.query_code_images(code_id, has_img_data);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("select code_id, project_id, img_name, image_version, optional_data, comment_text, lm_user, lm_time, file_name ");
            if (has_img_data)
            {
                // img_other_data is fetched only here and in query_code_images2, not in the
                // by-mapping queries.
                sb.Append(" ,img_data, img_other_data ");
            }
            sb.Append("from r_code_image  ");
            sb.Append("where code_id=" + code_id + " ");

            DataTable dt = MySQLUtil.query(sb.ToString());
            if (dt.Rows.Count == 0)
            {
                throw new Exception("code image not found : " + code_id);
            }
            return to_image_info(dt.Rows[0]);
        }
        /// <summary>
        /// Returns the same rows as query_code_images(int), as a raw table, with no HTTP branch and
        /// no not-found check.
        /// </summary>
        public static DataTable query_code_images2(int code_id, bool has_img_data = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select code_id, project_id, img_name, image_version, optional_data, comment_text, lm_user, lm_time, file_name ");
            if (has_img_data)
            {
                sb.Append(" ,img_data, img_other_data ");
            }
            sb.Append("from r_code_image  ");
            sb.Append("where code_id=" + code_id + " ");

            return MySQLUtil.query(sb.ToString());
        }
        /// <summary>
        /// Converts one code-image row into an ImageInfo. img_data is read only when the table has
        /// that column. It may be a byte array, or a string that is decoded as Base64, and is then
        /// padded so its length is a multiple of four.
        /// </summary>
        public static ReadImageFile.ImageInfo to_image_info(DataRow dr)
        {
            ReadImageFile.ImageInfo ii = new ReadImageFile.ImageInfo();

            // The stored img_name must parse into the ImageName enum, or the row is rejected with
            // the raw text in the message.
            if (Enum.TryParse<ImageName>(dr["img_name"].ToString(), out ii.name) == false)
            {
                throw new Exception("unknow img_name=" + dr["img_name"].ToString());
            }

            ii.image_version = dr["image_version"].ToString();
            ii.optional_data = dr["optional_data"].ToString();
            ii.local_filename = dr["file_name"].ToString();

            ii.code_id = Convert.ToInt32(dr["code_id"].ToString());
            ii.comment = dr["comment_text"].ToString();
            ii.attr["project_id"] = dr["project_id"].ToString();
            ii.attr["comment_text"] = dr["comment_text"].ToString();
            ii.attr["lm_user"] = dr["lm_user"].ToString();
            ii.attr["lm_time"] = dr["lm_time"].ToString();

            // Listing queries leave out img_data, so the column's presence, not a flag, decides
            // whether data is loaded.
            if (dr.Table.Columns.Contains("img_data"))
            {
                object obj = dr["img_data"];
                // Any other value, including DBNull, falls through to the unknown_data_type
                // exception.
                if (obj is byte[])
                {
                    ii.data = (byte[])dr["img_data"];
                }
                else if (obj is string)
                {
                    // String data is treated as Base64 text, and invalid text makes Convert throw
                    // a FormatException.
                    byte[] bs = Convert.FromBase64String(obj.ToString());
                    ii.data = bs;
                }
                else
                {
                    throw new Exception("unknown_data_type");
                }

                // The helper is called only when the length is not already aligned. For example,
                // 10 bytes gives 10 % 4 = 2 and goes through the helper, while 12 bytes gives 0
                // and is left as it is.
                if (ii.data.Length % 4 != 0)
                {
                    List<byte> ll = new List<byte>();
                    ll.AddRange(ii.data);
                    Utils.fourBytesAlignment(ll, 4, 0xFF);// 必須為 4 的倍數, 通常這個情況發生於 code data
                    ii.data = ll.ToArray();
                }
            }
            // img_other_data is copied only when it holds bytes. DBNull leaves the field unset.
            if (dr.Table.Columns.Contains("img_other_data"))
            {
                if (dr["img_other_data"] is byte[])
                {
                    ii.img_other_data = (byte[])dr["img_other_data"];
                }
            }
            return ii;
        }
        /// <summary>
        /// Lists code images filtered by project, date range, comment and image name, newest first.
        /// Unlike query_all_image, hidden projects are not filtered out. There is no IS_HTTP
        /// branch.
        /// </summary>
        public static DataTable query_code_images(string date_from, string date_to, int project_id, string comment, string img_name)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select code_id, c.project_id, img_name, image_version, optional_data, comment_text, lm_user, DATE_FORMAT(lm_time, '%Y-%m-%d_%H:%i:%S') lm_time, file_name ");
            sb.Append("from r_code_image c, c_project p ");
            sb.Append("where c.project_id=p.project_id ");
            if (project_id > 0)
            {
                sb.Append("and p.project_id=" + project_id + " ");
            }
            if (date_from.Length > 0 && date_to.Length > 0)
            {
                sb.Append("and c.lm_time between STR_TO_DATE('" + escape_sql(date_from) + "_00:00:00','%Y-%m-%d_%H:%i:%S') and STR_TO_DATE('" + escape_sql(date_to) + "_23:59:59','%Y-%m-%d_%H:%i:%S')");
            }
            if (comment.Length > 0)
            {
                sb.Append("and c.comment_text like '%" + escape_sql(comment) + "%'");
            }
            if (img_name.Length > 0)
            {
                sb.Append(" and img_name='" + escape_sql(img_name) + "' ");
            }

            sb.Append("order by lm_time desc");
            return MySQLUtil.query(sb.ToString());
        }

        /// <summary>
        /// Deletes one code image row in a transaction. Rows in r_mapping_info_cm that point at it
        /// are left in place.
        /// </summary>
        public static void del_code_image(int code_id)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                {
                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                    // The id is bound as a parameter. If no row matches, the delete succeeds
                    // without changing anything.
                    cmd.CommandText = "delete from r_code_image where code_id=@code_id ";
                    cmd.Connection = conn;
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Parameters.AddWithValue("@code_id", code_id);
                    cmd.ExecuteNonQuery();
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                // Only a rollback failure is logged. The original exception goes to the caller
                // without being logged here.
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Deletes a mapping together with its code links and item overrides on the caller's
        /// connection. It does not open or commit a transaction itself.
        /// </summary>
        private static void del_mapping_info(MySql.Data.MySqlClient.MySqlConnection conn, int mapping_id)
        {
            string[] sqls = new string[] { 
                 "delete from r_mapping_info_cm where mapping_id=@mapping_id ",
                "delete from r_mapping_info_item where mapping_id=@mapping_id ",
                "delete from r_mapping_info where mapping_id=@mapping_id "
            };
            // The two child tables are cleared before the mapping row, so at no point do link rows
            // remain for a mapping that no longer exists.
            foreach (string sql in sqls)
            {
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sql;
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.AddWithValue("@mapping_id", mapping_id);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Runs the private delete in its own transaction, so the three deletes succeed or fail
        /// together.
        /// </summary>
        public static void del_mapping_info(int mapping_id)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                del_mapping_info(conn, mapping_id);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Deletes a setting and everything it owns in one transaction: enum definitions and their
        /// items, image files and their links, items, the CDM references it owns, and the setting
        /// row. Mappings that use the setting, and CDM rows that reference it, are left in place.
        /// </summary>
        public static void del_cust_setting(int ct_setting_id)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // Order matters. Enum items are found through r_enum_define and image files
                // through r_cust_img_fm, so each child is deleted while its lookup table still has
                // rows. Reversing either pair would leave rows unreachable.
                string[] sqls = new string[] { 
                    "delete from r_enum_define_item where def_id in (select def_id from r_enum_define where ct_setting_id=@ct_setting_id ) ",
                     "delete FROM r_enum_define where ct_setting_id=@ct_setting_id",
                    "delete from r_img_file where img_file_id in ( select img_file_id from r_cust_img_fm where ct_setting_id=@ct_setting_id)",
                    "delete from r_cust_img_fm where ct_setting_id=@ct_setting_id ",
                    "delete from r_cust_item where ct_setting_id=@ct_setting_id ",
                    "delete from r_cust_cdm_sm where ct_setting_id=@ct_setting_id ",
                    "delete from r_cust_setting where ct_setting_id=@ct_setting_id "
                };
                // Every statement uses the same @ct_setting_id parameter on a fresh command.
                foreach (string sql in sqls)
                {
                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                    cmd.CommandText = sql;
                    cmd.Connection = conn;
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);
                    cmd.ExecuteNonQuery();
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Copies each listed mapping as a new mapping with new setting and version fields,
        /// together with its code links and item overrides, in one transaction.
        /// </summary>
        public static void copy_mapping_info_to_display_tree(List<R_MAPPING_INFO> list)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                foreach (R_MAPPING_INFO ri in list)
                {
                    // The copy reads the source row by the old mapping_id. The new row takes its
                    // setting and version fields from the object.
                    copy_mapping_info(conn, ri);

                    // Must come right after the copy insert, before the link and item copies
                    // insert more rows and replace the value.
                    int mapping_id_new = LAST_INSERT_ID(conn);

                    copy_mapping_info_cm(conn, ri, mapping_id_new);
                    copy_mapping_info_item(conn, ri, mapping_id_new);
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }
                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Copies all item overrides of the old mapping to the new one in a single INSERT … SELECT.
        /// A source with no items copies nothing.
        /// </summary>
        private static void copy_mapping_info_item(MySql.Data.MySqlClient.MySqlConnection conn, R_MAPPING_INFO mi, int mapping_id_new)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into r_mapping_info_item (mapping_id, cust_id, name_, visible_, user_value_l, user_value_r) ");
            sb.Append("select @mapping_id_new, cust_id, name_, visible_, user_value_l, user_value_r ");
            sb.Append("from r_mapping_info_item where mapping_id=@mapping_id_old ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@mapping_id_new", mapping_id_new);
            cmd.Parameters.AddWithValue("@mapping_id_old", mi.mapping_id);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Copies every code link of the old mapping to the new one in one statement.
        /// </summary>
        private static void copy_mapping_info_cm(MySql.Data.MySqlClient.MySqlConnection conn, R_MAPPING_INFO mi, int mapping_id_new)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into r_mapping_info_cm (mapping_id, code_id) ");
            sb.Append("select @mapping_id_new, code_id ");
            sb.Append("from r_mapping_info_cm where mapping_id=@mapping_id_old ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@mapping_id_new", mapping_id_new);
            cmd.Parameters.AddWithValue("@mapping_id_old", mi.mapping_id);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Inserts a copy of an existing mapping row. ct_setting_id, cust_data_version,
        /// dsp_param_version and lm_user come from the object. Every other column comes from the
        /// source row, apart from a fresh timestamp.
        /// </summary>
        private static void copy_mapping_info(MySql.Data.MySqlClient.MySqlConnection conn, R_MAPPING_INFO mi)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into r_mapping_info ");
            sb.Append("( ct_setting_id, project_id, part_id, pa, eco, pa_name, eco_name, cust_data_version, dsp_param_version, mcu_version, dsp_version, dha_version, audio_data_version, mp_data_version, ha_parameter_version, time_stamp, lm_user, lm_time) ");
            sb.Append("select ");
            // is_active is not in the column list, so the copy takes whatever the table supplies
            // for that column rather than the source's value.
            sb.Append(" @ct_setting_id, project_id, part_id, pa, eco, pa_name, eco_name,@cust_data_version,@dsp_param_version, mcu_version, dsp_version, dha_version, audio_data_version, mp_data_version, ha_parameter_version,@time_stamp,@lm_user,@lm_time ");
            sb.Append("from r_mapping_info where mapping_id=@mapping_id ");

            DateTime t = System.DateTime.Now;

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.Parameters.AddWithValue("@ct_setting_id", mi.ct_setting_id);
            cmd.Parameters.AddWithValue("@cust_data_version", mi.cust_data_version);
            cmd.Parameters.AddWithValue("@dsp_param_version", mi.dsp_param_version);
            cmd.Parameters.AddWithValue("@lm_user", mi.lm_user);
            cmd.Parameters.AddWithValue("@lm_time", t);
            // time_stamp is the same moment as lm_time, written as yyyyMMdd_HHmmss text, for
            // example ending "_140509" for 14:05:09.
            cmd.Parameters.AddWithValue("@time_stamp", t.ToString("yyyyMMdd_HHmmss"));
            cmd.Parameters.AddWithValue("@mapping_id", mi.mapping_id);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Writes mappings in one transaction. In edit mode, an item with a positive id has its old
        /// rows deleted and is re-inserted under the same mapping_id, so the id stays the same.
        /// Otherwise a new mapping is inserted, and its generated id is written back into the
        /// caller's object.
        /// </summary>
        public static void add_mapping_info(bool is_edit, params R_MAPPING_INFO[] mis)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_mapping_info");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                foreach (R_MAPPING_INFO mi in mis)
                {
                    // Editing needs both the flag and a real id. An id of 0 or less cannot name
                    // the rows to replace.
                    if (is_edit && mi.mapping_id > 0)
                    {
                        // 強制修改
                        del_mapping_info(conn, mi.mapping_id);
                    }
                    else
                    {
                        // is_edit is a single variable shared by the loop, so the value set here
                        // is the one later items see.
                        is_edit = false;
                    }

                    // In edit mode this insert gives mapping_id explicitly. Otherwise MySQL
                    // generates it.
                    add_mapping_info(conn, mi, is_edit);
                    if (!is_edit)
                    {
                        // Read immediately after the insert. The link and item inserts below
                        // depend on mi.mapping_id.
                        mi.mapping_id = LAST_INSERT_ID(conn);
                    }
                    add_mapping_info_cm(conn, mi);
                    add_mapping_info_item(conn, mi);
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }
                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Inserts one override row per item of the mapping. mi.items must not be null, or the
        /// foreach throws.
        /// </summary>
        private static void add_mapping_info_item(MySql.Data.MySqlClient.MySqlConnection conn, R_MAPPING_INFO mi)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into r_mapping_info_item ");
            sb.Append("( mapping_id, cust_id, name_, visible_, user_value_l, user_value_r) values ");
            sb.Append("(@mapping_id,@cust_id,@name_,@visible_,@user_value_l,@user_value_r)");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            // Parameters are cleared and set again for each item, because one command is reused.
            foreach (R_MAPPING_INFO_ITEM mii in mi.items)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@mapping_id", mi.mapping_id);
                cmd.Parameters.AddWithValue("@cust_id", mii.cust_id);
                cmd.Parameters.AddWithValue("@name_", mii.name_);
                cmd.Parameters.AddWithValue("@visible_", mii.visible_);
                cmd.Parameters.AddWithValue("@user_value_l", mii.user_value_l);
                cmd.Parameters.AddWithValue("@user_value_r", mii.user_value_r);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Inserts one link row per code id of the mapping. mi.code_id must not be null.
        /// </summary>
        private static void add_mapping_info_cm(MySql.Data.MySqlClient.MySqlConnection conn, R_MAPPING_INFO mi)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into r_mapping_info_cm ");
            sb.Append("( mapping_id, code_id) values ");
            sb.Append("(@mapping_id,@code_id)");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (int code_id in mi.code_id)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@mapping_id", mi.mapping_id);
                cmd.Parameters.AddWithValue("@code_id", code_id);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Inserts one mapping row. The two column lists differ only in whether mapping_id is given
        /// explicitly.
        /// </summary>
        private static void add_mapping_info(MySql.Data.MySqlClient.MySqlConnection conn, R_MAPPING_INFO mi, bool is_edit)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into r_mapping_info ");
            // In edit mode the old row has just been deleted, so reusing its mapping_id does not
            // clash.
            if (is_edit)
            {
                sb.Append("( mapping_id, ct_setting_id, project_id, part_id, pa, eco, pa_name, eco_name, cust_data_version, dsp_param_version, mcu_version, dsp_version, dha_version, audio_data_version, mp_data_version, ha_parameter_version, time_stamp, lm_user, lm_time, is_active) values ");
                sb.Append("(@mapping_id,@ct_setting_id,@project_id,@part_id,@pa,@eco,@pa_name,@eco_name,@cust_data_version,@dsp_param_version,@mcu_version,@dsp_version,@dha_version,@audio_data_version,@mp_data_version,@ha_parameter_version,@time_stamp,@lm_user,@lm_time,@is_active)");
            }
            else
            {
                sb.Append("( ct_setting_id, project_id, part_id, pa, eco, pa_name, eco_name, cust_data_version, dsp_param_version, mcu_version, dsp_version, dha_version, audio_data_version, mp_data_version, ha_parameter_version, time_stamp, lm_user, lm_time, is_active) values ");
                sb.Append("(@ct_setting_id,@project_id,@part_id,@pa,@eco,@pa_name,@eco_name,@cust_data_version,@dsp_param_version,@mcu_version,@dsp_version,@dha_version,@audio_data_version,@mp_data_version,@ha_parameter_version,@time_stamp,@lm_user,@lm_time,@is_active)");
            }

            DateTime t = System.DateTime.Now;

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            if (is_edit)
            {
                cmd.Parameters.AddWithValue("@mapping_id", mi.mapping_id);
            }

            cmd.Parameters.AddWithValue("@ct_setting_id", mi.ct_setting_id);
            cmd.Parameters.AddWithValue("@project_id", mi.project_id);
            cmd.Parameters.AddWithValue("@part_id", mi.part_id);
            cmd.Parameters.AddWithValue("@pa", mi.pa);
            cmd.Parameters.AddWithValue("@eco", mi.eco);
            cmd.Parameters.AddWithValue("@pa_name", mi.pa_name);
            cmd.Parameters.AddWithValue("@eco_name", mi.eco_name);
            cmd.Parameters.AddWithValue("@cust_data_version", mi.cust_data_version);
            cmd.Parameters.AddWithValue("@dsp_param_version", mi.dsp_param_version);
            cmd.Parameters.AddWithValue("@mcu_version", mi.mcu_version);
            cmd.Parameters.AddWithValue("@dsp_version", mi.dsp_version);
            cmd.Parameters.AddWithValue("@dha_version", mi.dha_version);
            cmd.Parameters.AddWithValue("@audio_data_version", mi.audio_data_version);
            cmd.Parameters.AddWithValue("@mp_data_version", mi.mp_data_version);
            cmd.Parameters.AddWithValue("@ha_parameter_version", mi.ha_parameter_version);
            // time_stamp and lm_time come from the same instant t. lm_user comes from the object,
            // not from the process identity.
            cmd.Parameters.AddWithValue("@time_stamp", t.ToString("yyyyMMdd_HHmmss"));
            cmd.Parameters.AddWithValue("@lm_user", mi.lm_user);
            cmd.Parameters.AddWithValue("@lm_time", t);
            cmd.Parameters.AddWithValue("@is_active", mi.is_active);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Stores one code image in its own transaction. add_cust_setting calls the private
        /// overload inside its own transaction instead.
        /// </summary>
        public static void add_code_images(int project_id, string lm_user, string comment, ReadImageFile.ImageInfo ii)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_code_images");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                add_code_images(conn, project_id, lm_user, comment, ii);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Inserts one code image row. The img_name column holds the enum's name as text, and
        /// file_name holds the local file name.
        /// </summary>
        private static void add_code_images(MySql.Data.MySqlClient.MySqlConnection conn, int project_id, string lm_user, string comment, ReadImageFile.ImageInfo ii)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("insert into r_code_image ");
                sb.Append("( project_id, img_name, image_version, optional_data, img_data, img_other_data, comment_text, lm_user, lm_time, file_name) values ");
                sb.Append("(@project_id,@img_name,@image_version,@optional_data,@img_data,@img_other_data,@comment_text,@lm_user,@lm_time,@file_name)");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.AddWithValue("@project_id", project_id);
                cmd.Parameters.AddWithValue("@img_name", ii.name.ToString());
                cmd.Parameters.AddWithValue("@image_version", ii.image_version);
                cmd.Parameters.AddWithValue("@optional_data", ii.optional_data);
                cmd.Parameters.AddWithValue("@img_data", ii.data);
                cmd.Parameters.AddWithValue("@img_other_data", ii.img_other_data);
                cmd.Parameters.AddWithValue("@comment_text", comment);
                cmd.Parameters.AddWithValue("@lm_user", lm_user);
                cmd.Parameters.AddWithValue("@lm_time", DateTime.Now);
                cmd.Parameters.AddWithValue("@file_name", ii.local_filename);
                cmd.ExecuteNonQuery();

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when the newest CDM setting of the project references both the newest
        /// CT and the newest DP setting. "Newest" means the highest ct_setting_id.
        /// </summary>
        public static bool has_display_tree_new_version(int project_id)
        {
            StringBuilder sb = new StringBuilder();
            // t3 holds the newest CT id and the newest DP id. t4 holds every reference of the
            // newest CDM. The join keeps the ids that appear in both.
            sb.Append("select ct_setting_id, ref_ct_setting_id from( ");
            sb.Append("select ct_setting_id from(select ct_setting_id, setting_type from r_cust_setting where project_id = " + project_id + " and setting_type = 'CT' order by ct_setting_id desc limit 1) t1 ");
            sb.Append("union ");
            sb.Append("select ct_setting_id from(select ct_setting_id, setting_type from r_cust_setting where project_id = " + project_id + " and setting_type = 'DP' order by ct_setting_id desc limit 1) t2 ");
            sb.Append(") t3, ( ");
            sb.Append("select ref_ct_setting_id from r_cust_cdm_sm ");
            sb.Append("where ct_setting_id = ( ");
            sb.Append("SELECT ct_setting_id FROM r_cust_setting ");
            sb.Append("where setting_type = 'CDM' ");
            sb.Append("and project_id = " + project_id + " ");
            sb.Append("order by ct_setting_id desc limit 1 ) ) t4 ");
            // For example, with newest CT 40 and newest DP 41, a CDM referencing 40 and 41 gives 2
            // rows, and one referencing 40 and 39 gives 1.
            sb.Append("where t3.ct_setting_id = t4.ref_ct_setting_id ");

            // Exactly two matches are required. A project with no CDM, or with no CT or DP, gives
            // fewer rows and returns false.
            return MySQLUtil.query(sb.ToString()).Rows.Count == 2;
        }
        /// <summary>
        /// 查詢是否有曾經組過的 CDM, 如有則回傳 CDM 的 setting_id
        /// </summary>
        public static int is_display_tree_exist(int ct_setting_id_cust, int ct_setting_id_dsp)
        {
            // Finds a CDM that references the given CT id as CT and the given DP id as DP. It
            // returns that CDM's id, or -1.
            StringBuilder sb = new StringBuilder();
            sb.Append("select ct_setting_id from( ");
            sb.Append("select ct_setting_id, count(*) count ");
            sb.Append("from( ");
            sb.Append("SELECT * FROM r_cust_cdm_sm ");
            sb.Append("where ref_ct_setting_id = " + ct_setting_id_cust + " and ref_setting_type = 'CT' ");
            sb.Append("union ");
            sb.Append("SELECT * FROM r_cust_cdm_sm ");
            sb.Append("where ref_ct_setting_id = " + ct_setting_id_dsp + " and ref_setting_type = 'DP' ");
            // After the union, a CDM referencing both appears twice and reaches count = 2. For
            // example, if CDM 50 references CT 40 and DP 41, querying (40, 41) returns 50, while a
            // CDM referencing only CT 40 has count 1.
            sb.Append(") t group by ct_setting_id) t2 where t2.count = 2 ");

            DataTable dt = MySQLUtil.query(sb.ToString());
            if (dt.Rows.Count > 0)
            {
                // Without an ORDER BY, if several CDMs match, which one is returned is not fixed.
                return Convert.ToInt32(dt.Rows[0]["ct_setting_id"]);
            }
            return -1;
        }

        /// <summary>
        /// Creates a new CDM setting as a copy of an existing one. The copy gets a new template
        /// name, a new comment and the DSP table version of the given DP setting. It then links the
        /// new CDM to the given CT and DP settings and copies the source's items, leaving out the
        /// listed item ids. All of this happens in one transaction.
        /// </summary>
        public static void copy_as_display_tree(int ct_setting_id, string display_template_name, string comment_text, int ct_setting_id_cust, int ct_setting_id_dsp, List<int> listRemoveItemId)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                _log.log("copy_from,ct_setting_id=" + ct_setting_id);
                _log.log("copy_from,ct_setting_id_cust=" + ct_setting_id_cust);
                _log.log("copy_from,ct_setting_id_dsp=" + ct_setting_id_dsp);

                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();


                // If the DP id has no row, Rows[0] throws and the transaction is rolled back
                // before anything is written.
                int dsp_tbl_version = Convert.ToInt32(MySQLUtil.query("SELECT dsp_tbl_version from r_cust_setting where ct_setting_id=" + ct_setting_id_dsp + " ").Rows[0]["dsp_tbl_version"]);

                // The setting row is copied first, because the references and items below need the
                // new id.
                copy_as_display_tree(conn, ct_setting_id, display_template_name, comment_text, dsp_tbl_version);

                R_CUST_SETTING ct = new R_CUST_SETTING();
                ct.ct_setting_id = ct_setting_id_cust;
                ct.setting_type = R_CUST_SETTING.SettingType.CT;

                R_CUST_SETTING dp = new R_CUST_SETTING();
                dp.ct_setting_id = ct_setting_id_dsp;
                dp.setting_type = R_CUST_SETTING.SettingType.DP;

                R_CUST_SETTING cdm = new R_CUST_SETTING();
                // Read immediately after the setting copy, before add_cdm_setting_mapping inserts
                // more rows and replaces the value.
                cdm.ct_setting_id = LAST_INSERT_ID(conn);
                cdm.listRef.Add(ct);
                cdm.listRef.Add(dp);

                _log.log("copy_to,ct_setting_id_new=" + cdm.ct_setting_id);

                add_cdm_setting_mapping(conn, cdm);

                // The items are copied from the source setting to the new CDM, keeping each item's
                // seq.
                copy_as_display_tree_item(conn, ct_setting_id, cdm.ct_setting_id, listRemoveItemId);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Copies the items of one setting into another in a single INSERT … SELECT. seq and every
        /// value are kept, and items listed for removal are skipped.
        /// </summary>
        private static void copy_as_display_tree_item(MySql.Data.MySqlClient.MySqlConnection conn, int ct_setting_id_old, int ct_setting_id_new, List<int> listRemoveItemId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_cust_item ");
            sb.Append("(     ct_setting_id, seq, supported, cust_id, display_tree, category, display_category, data_type, display_type, name_, display_name, width, default_value, help_, enum_, visible_, dimension, unit, display_description, description_, max_value, min_vaule, group_, user_value_l, user_value_r) ");
            sb.Append("select ");
            sb.Append(" @ct_setting_id_new, seq, supported, cust_id, display_tree, category, display_category, data_type, display_type, name_, display_name, width, default_value, help_, enum_, visible_, dimension, unit, display_description, description_, max_value, min_vaule, group_, user_value_l, user_value_r ");
            sb.Append("from r_cust_item where ct_setting_id = @ct_setting_id_old ");

            // The exclusion is added only for a non-empty list. With an empty list, every item is
            // copied.
            if (listRemoveItemId.Count > 0)
            {
                sb.Append("and ct_item_id not in " + MySQLUtil.convertToIN(listRemoveItemId));
            }

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@ct_setting_id_new", ct_setting_id_new);
            cmd.Parameters.AddWithValue("@ct_setting_id_old", ct_setting_id_old);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Copies one setting row, replacing the DSP table version, comment, template name, user
        /// and time. The setting_type and the version fields keep the source's values.
        /// </summary>
        private static void copy_as_display_tree(MySql.Data.MySqlClient.MySqlConnection conn, int ct_setting_id, string display_template_name, string comment_text, int dsp_tbl_version)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO r_cust_setting(project_id, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, lm_time, is_active, setting_type, display_template_name, image_version) ");
            // is_active is copied from the source, so an inactive source yields an inactive copy.
            sb.Append("select project_id, cust_version, cust_sub_version, cust_sub2_version, @dsp_tbl_version, @comment_text, param_num, @lm_user, @lm_time, is_active, setting_type, @display_template_name, image_version ");
            sb.Append("from r_cust_setting where ct_setting_id = @ct_setting_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@dsp_tbl_version", dsp_tbl_version);
            cmd.Parameters.AddWithValue("@comment_text", comment_text);
            cmd.Parameters.AddWithValue("@lm_user", _lm_user);
            cmd.Parameters.AddWithValue("@lm_time", System.DateTime.Now);
            cmd.Parameters.AddWithValue("@display_template_name", display_template_name);
            cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Applies a display-tree edit to one setting in one transaction: the header fields, then
        /// added, changed and removed items, then fresh timestamps on every mapping that uses the
        /// setting.
        /// </summary>
        public static void update_display_tree(int ct_setting_id, string display_template_name, string comment_text, List<MMI_Excel2XML.UI_Setting_Item> listAdd, List<MMI_Excel2XML.UI_Setting_Item> listChange, List<string> listRemove)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("update_display_tree");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // The header is updated first. Each later step is independent of the others, but
                // all of them share the rollback.
                update_display_tree_info(conn, ct_setting_id, display_template_name, comment_text);

                update_display_tree_add(conn, ct_setting_id, listAdd);
                update_display_tree_update(conn, listChange);
                update_display_tree_remove(conn, listRemove);

                // Each mapping of this setting is stamped with the current user and time, so those
                // mappings show the edit as a change.
                update_mapping_timestamp(conn, ct_setting_id);

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }

        }

        /// <summary>
        /// Changes only the template name and comment of a setting. The versions and is_active are
        /// not touched.
        /// </summary>
        private static void update_display_tree_info(MySql.Data.MySqlClient.MySqlConnection conn, int ct_setting_id, string display_template_name, string comment_text)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update r_cust_setting set display_template_name=@display_template_name, comment_text=@comment_text ");
            sb.Append("where ct_setting_id=@ct_setting_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@display_template_name", display_template_name);
            cmd.Parameters.AddWithValue("@comment_text", comment_text);
            cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);

            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Refreshes lm_time, time_stamp and lm_user on every mapping that uses the setting. A
        /// setting with no mappings updates nothing.
        /// </summary>
        private static void update_mapping_timestamp(MySql.Data.MySqlClient.MySqlConnection conn, int ct_seting_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update r_mapping_info set lm_time=@lm_time, time_stamp=@time_stamp, lm_user=@lm_user where ct_setting_id=@ct_setting_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@lm_time", DateTime.Now);
            cmd.Parameters.AddWithValue("@time_stamp", DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            cmd.Parameters.AddWithValue("@lm_user", _lm_user);
            cmd.Parameters.AddWithValue("@ct_setting_id", ct_seting_id);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Deletes items by id, one statement per id. The ids are strings bound as text parameters,
        /// which MySQL compares with the numeric column.
        /// </summary>
        private static void update_display_tree_remove(MySql.Data.MySqlClient.MySqlConnection conn, List<string> listRemove)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DELETE FROM r_cust_item WHERE ct_item_id =@ct_item_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (string id in listRemove)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ct_item_id", id);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Appends items to a setting by copying source rows, each identified by the item's own
        /// ct_setting_id and ct_item_id. The copy overrides the display tree, type, visibility and
        /// group with the item's values and numbers each copy after the current highest seq.
        /// </summary>
        private static void update_display_tree_add(MySql.Data.MySqlClient.MySqlConnection conn, int ct_setting_id, List<MMI_Excel2XML.UI_Setting_Item> listAdd)
        {
            // On a setting with no items, max(seq) comes back as DBNull and Convert.ToInt32
            // throws, so the target must already hold at least one item.
            int max_seq = Convert.ToInt32(MySQLUtil.query(conn, "SELECT max(seq) max_seq FROM r_cust_item where ct_setting_id=" + ct_setting_id + " ").Rows[0]["max_seq"]);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_cust_item ");
            sb.Append("(ct_setting_id,        seq, supported, cust_id, display_tree, category, display_category, data_type, display_type, name_, display_name, width, default_value, help_, enum_, visible_, dimension, unit, display_description, description_, max_value, min_vaule, group_, user_value_l,  user_value_r)");
            sb.Append("select ");
            // The target id is concatenated as a number. Both user value columns are filled from
            // the source's default_value.
            sb.Append(" " + ct_setting_id + ",@seq, supported, cust_id,@display_tree, category, display_category, data_type,@display_type, name_, display_name, width, default_value, help_, enum_,@visible_, dimension, unit, display_description, description_, max_value, min_vaule,@group_, default_value, default_value ");
            sb.Append("from r_cust_item ");
            sb.Append("where ct_setting_id = @ct_setting_id and ct_item_id = @ct_item_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (MMI_Excel2XML.UI_Setting_Item ui in listAdd)
            {
                // The counter is increased before each insert. For example, with max_seq 57, two
                // items get seq 58 and 59. A source id that matches no row still uses up a number.
                max_seq++;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@seq", max_seq);
                cmd.Parameters.AddWithValue("@display_tree", ui.Display_Tree);
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@visible_", ui.Visible);
                cmd.Parameters.AddWithValue("@group_", ui.Group);
                cmd.Parameters.AddWithValue("@ct_setting_id", ui.ct_setting_id);
                cmd.Parameters.AddWithValue("@ct_item_id", ui.ct_item_id);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Rewrites only the display tree, type, group and visibility of existing items, matched by
        /// ct_item_id.
        /// </summary>
        private static void update_display_tree_update(MySql.Data.MySqlClient.MySqlConnection conn, List<MMI_Excel2XML.UI_Setting_Item> listChange)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("UPDATE r_cust_item SET   ");
            sb.Append("display_tree = @display_tree, ");
            sb.Append("display_type = @display_type, ");
            sb.Append("group_ = @group_, ");
            sb.Append("visible_ = @visible_ ");
            sb.Append("WHERE ct_item_id = @ct_item_id ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (MMI_Excel2XML.UI_Setting_Item ui in listChange)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@display_tree", ui.Display_Tree);
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@group_", ui.Group);
                cmd.Parameters.AddWithValue("@visible_", ui.Visible);
                cmd.Parameters.AddWithValue("@ct_item_id", ui.ct_item_id);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stores complete new settings in one transaction. For each setting it writes the header,
        /// the items, the image files and their links, an optional MP data code image, the button,
        /// GPIO and LED enum definitions, and the CDM references. The generated ct_setting_id is
        /// written back into each object.
        /// </summary>
        public static void add_cust_setting(params R_CUST_SETTING[] rcss)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_cust_setting");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                foreach (R_CUST_SETTING rcs in rcss)
                {
                    // A zero param_num is replaced by the number of UI items. For example, 120
                    // items give 120.
                    if (rcs.param_num == 0)
                    {
                        rcs.param_num = rcs.listUI.Count;
                    }

                    // Older settings with the same version key lose their active flag before the
                    // new header is inserted as active, so only the newest one stays "Y".
                    clear_cust_setting_active(conn, rcs);
                    add_cust_setting_summ(conn, rcs);
                    // Read right after the header insert. Every later child row of this setting
                    // uses this id.
                    rcs.ct_setting_id = LAST_INSERT_ID(conn);

                    add_cust_setting_detail(conn, rcs, rcs.listUI);

                    // Each image is inserted, its id is read at once, and then it is linked to the
                    // setting. The pattern repeats for every entry.
                    foreach (KeyValuePair<string, byte[]> kv in rcs.dic_img_data)
                    {
                        add_img_file_data(conn, kv.Key, kv.Value);
                        int img_file_id = LAST_INSERT_ID(conn);

                        add_cust_img_file_mapping(conn, rcs.ct_setting_id, img_file_id);
                    }

                    // The MP data image is stored as a code image under the setting's project,
                    // user and comment.
                    if (rcs.iiMP_Data != null)
                    {
                        add_code_images(conn, rcs.project_id, rcs.lm_user, rcs.comment_text, rcs.iiMP_Data);
                    }

                    add_enum_define_button(conn, rcs);
                    add_enum_define_led(conn, rcs);

                    // A CT or DP setting with an empty listRef adds no reference rows.
                    add_cdm_setting_mapping(conn, rcs);
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Inserts one reference row per entry in listRef, recording the referenced setting's id
        /// and type name. Each row is logged.
        /// </summary>
        private static void add_cdm_setting_mapping(MySql.Data.MySqlClient.MySqlConnection conn, R_CUST_SETTING rcs)
        {
            // Settings that reference nothing return without building a command.
            if (rcs.listRef.Count == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_cust_cdm_sm (ct_setting_id, ref_ct_setting_id, ref_setting_type) ");
            sb.Append("values (@ct_setting_id, @ref_ct_setting_id, @ref_setting_type) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            foreach (R_CUST_SETTING rcs2 in rcs.listRef)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ct_setting_id", rcs.ct_setting_id);
                cmd.Parameters.AddWithValue("@ref_ct_setting_id", rcs2.ct_setting_id);
                cmd.Parameters.AddWithValue("@ref_setting_type", rcs2.setting_type.ToString());

                _log.log("add_cdm_setting_mapping]" + rcs.ct_setting_id + "," + rcs2.ct_setting_id + "," + rcs2.setting_type.ToString());

                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Stores the LED2 and LED3 lookup tables and the voice prompt event table of the setting's
        /// data as enum definitions. Each dictionary becomes one definition with its items.
        /// </summary>
        private static void add_enum_define_led(MySql.Data.MySqlClient.MySqlConnection conn, R_CUST_SETTING rcs)
        {
            // A setting without this data is skipped, and it stores no LED, button or voice prompt
            // definitions.
            if (rcs.mm == null)
            {
                return;
            }

            add_enum_define(conn, DB2XML.LED2_LED_NAME, "led_mapping", "LED2", rcs.ct_setting_id, rcs.mm._dic_LED_NAME_v2);
            add_enum_define(conn, DB2XML.LED2_LEDOnff, "typedef", "LED2", rcs.ct_setting_id, rcs.mm._dic_LEDOnff);
            add_enum_define(conn, DB2XML.LED2_LEDIdle, "typedef", "LED2", rcs.ct_setting_id, rcs.mm._dic_LEDIdle);
            add_enum_define(conn, DB2XML.LED2_led_flash_mode, "led_flash_mode", "LED2", rcs.ct_setting_id, rcs.mm._dic_led_flash_mode);
            add_enum_define(conn, DB2XML.LED2_LED_continue, "led_flash_mode", "LED2", rcs.ct_setting_id, rcs.mm._dic_LED_continue);
            add_enum_define(conn, DB2XML.LED2_LED_non_continue, "led_flash_mode", "LED2", rcs.ct_setting_id, rcs.mm._dic_LED_non_continue);
            add_enum_define(conn, DB2XML.LED2_LED_flash_type, "led_mapping", "LED2", rcs.ct_setting_id, rcs.mm._dic_LED_flash_type);

            // LED 3.0
            add_enum_define(conn, DB2XML.LED3_STATUS, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_STATUS);
            add_enum_define(conn, DB2XML.LED3_MODE, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_MODE);
            add_enum_define(conn, DB2XML.LED3_DEVICE_STATUS_AND_ROLE, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_DEVICE_STATUS_AND_ROLE);
            add_enum_define(conn, DB2XML.LED3_ON, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_ON);
            add_enum_define(conn, DB2XML.LED3_OFF, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_OFF);
            add_enum_define(conn, DB2XML.LED3_IDLE, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_IDLE);
            add_enum_define(conn, DB2XML.LED3_H2L_SHAPE_H, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_H2L_SHAPE_H);
            add_enum_define(conn, DB2XML.LED3_H2L_SHAPE_L, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_H2L_SHAPE_L);
            add_enum_define(conn, DB2XML.LED3_BREATH_LED_ON, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_BREATH_LED_ON);
            add_enum_define(conn, DB2XML.LED3_L2H_SHAPE_H, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_L2H_SHAPE_H);
            add_enum_define(conn, DB2XML.LED3_L2H_SHAPE_L, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_L2H_SHAPE_L);
            add_enum_define(conn, DB2XML.LED3_BREATH_LED_OFF, "", "LED3", rcs.ct_setting_id, rcs.mm._dic_LED3_BREATH_LED_OFF);

            // The voice prompt events are stored with the LED tables. query_cust_define_enum falls
            // back to another setting's copy when a setting lacks them.
            add_enum_define(conn, DB2XML.VOICE_PROMPT_EVENT, "", "VP", rcs.ct_setting_id, rcs.mm._dic_VP_Event);
        }
        /// <summary>
        /// Stores the button, GPIO and audio dongle lookup tables as enum definitions. Null or
        /// empty dictionaries are skipped by the overloads.
        /// </summary>
        private static void add_enum_define_button(MySql.Data.MySqlClient.MySqlConnection conn, R_CUST_SETTING rcs)
        {
            if (rcs.mm == null)
            {
                return;
            }

            add_enum_define(conn, DB2XML.button_triggle_type, "", "button", rcs.ct_setting_id, rcs.mm._dicTriggle_type);
            add_enum_define(conn, DB2XML.button_event, "", "button", rcs.ct_setting_id, rcs.mm._dicEvent);
            add_enum_define(conn, DB2XML.button_status, "", "button", rcs.ct_setting_id, rcs.mm._dicButtonStatus);

            // GPIO names are stored under their own category, separate from the button tables.
            add_enum_define(conn, DB2XML.GPIO_NAME, "", "gpio_name", rcs.ct_setting_id, rcs.mm._dicGPIO);

            add_enum_define(conn, DB2XML.button_event_dongle, "", "audio_dongle", rcs.ct_setting_id, rcs.mm._dicEvent_dongle);
            add_enum_define(conn, DB2XML.button_triggle_type_dongle, "", "audio_dongle", rcs.ct_setting_id, rcs.mm._dicTriggle_type_dongle);
            add_enum_define(conn, DB2XML.button_status_dongle, "", "audio_dongle", rcs.ct_setting_id, rcs.mm._dicButtonStatus_dongle);
        }
        /// <summary>
        /// Stores a text-keyed dictionary as one definition plus its items. Each key goes to
        /// key_text, and key_data gets the running position. For example, {"A":"x","B":"y"} becomes
        /// (seq 1, key 1, "A", "x") and (seq 2, key 2, "B", "y"). A null or empty dictionary stores
        /// nothing, not even the definition.
        /// </summary>
        private static void add_enum_define(MySql.Data.MySqlClient.MySqlConnection conn, string enum_name, string sheet_name, string category, int ct_setting_id, Dictionary<String, String> dic)
        {
            if (dic == null || dic.Count == 0)
            {
                return;
            }

            int def_id = add_enum_define(conn, enum_name, sheet_name, category, ct_setting_id);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_enum_define_item (def_id, seq, key_data, key_text, value_data) ");
            sb.Append("values (@def_id, @seq, @key_data, @key_text, @value_data) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            // The counter sets both seq and key_data, so both follow the dictionary's enumeration
            // order, starting at 1.
            int i = 0;
            foreach (KeyValuePair<String, String> kv in dic)
            {
                i++;

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@def_id", def_id);
                cmd.Parameters.AddWithValue("@seq", i);
                cmd.Parameters.AddWithValue("@key_data", i);
                cmd.Parameters.AddWithValue("@key_text", kv.Key);
                cmd.Parameters.AddWithValue("@value_data", kv.Value);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Replaces a setting's VOICE_PROMPT_EVENT definition in one transaction: the old items and
        /// definition are deleted, then the new dictionary is stored. An empty or null dictionary
        /// leaves the setting with no definition.
        /// </summary>
        public static void add_VOICE_PROMPT_EVENT(int ct_setting_id, Dictionary<byte, String> dic)
        {
            if (IS_HTTP)
            {
                throw new NotImplementedException("add_update_common_item");
            }

            MySql.Data.MySqlClient.MySqlConnection conn = null;
            MySql.Data.MySqlClient.MySqlTransaction tran = null;
            try
            {
                conn = MySQLUtil.getConn();
                tran = conn.BeginTransaction();

                // 移除資料
                {
                    // The items are deleted first, because their subquery finds the def_ids
                    // through the definitions deleted next.
                    string[] sqls = new string[]{
                        "delete from r_enum_define_item where def_id in ( select def_id from r_enum_define where ct_setting_id=" + ct_setting_id + " and enum_name='" + DB2XML.VOICE_PROMPT_EVENT + "' )",
                        "delete from r_enum_define where ct_setting_id=" + ct_setting_id + " and enum_name='" + DB2XML.VOICE_PROMPT_EVENT + "'"
                };
                    del_sql(conn, sqls);

                    // The byte-keyed overload widens the keys and stores each real key in
                    // key_data.
                    add_enum_define(conn, DB2XML.VOICE_PROMPT_EVENT, "", "VP", ct_setting_id, dic);
                }

                tran.Commit();
            }
            catch (Exception ex)
            {
                try
                {
                    if (tran != null)
                        tran.Rollback();
                }
                catch (Exception ie)
                {
                    _log.writeError(ie);
                }

                _log.writeError(ex);
                throw ex;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs each statement in order on the given connection, without parameters. Callers build
        /// any values into the SQL text.
        /// </summary>
        private static void del_sql(MySql.Data.MySqlClient.MySqlConnection conn, string[] sqls)
        {
            foreach (string sql in sqls)
            {
                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sql;
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stores a numerically keyed dictionary as one definition plus its items. Each real key
        /// goes to key_data, seq counts from 1, and key_text is not set.
        /// </summary>
        private static void add_enum_define(MySql.Data.MySqlClient.MySqlConnection conn, string enum_name, string sheet_name, string category, int ct_setting_id, Dictionary<ushort, String> dic)
        {
            if (dic == null || dic.Count == 0)
            {
                return;
            }

            int def_id = add_enum_define(conn, enum_name, sheet_name, category, ct_setting_id);

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_enum_define_item (def_id, seq, key_data, value_data) ");
            sb.Append("values (@def_id, @seq, @key_data, @value_data) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            int i = 0;
            foreach (KeyValuePair<ushort, String> kv in dic)
            {
                i++;

                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@def_id", def_id);
                cmd.Parameters.AddWithValue("@seq", i);
                // Unlike the text-keyed overload, the dictionary key itself is stored here. For
                // example, {7:"x"} gives seq 1 and key_data 7.
                cmd.Parameters.AddWithValue("@key_data", kv.Key);
                cmd.Parameters.AddWithValue("@value_data", kv.Value);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Widens byte keys to ushort, so that byte and ushort dictionaries share one insert path.
        /// A null dictionary throws in the foreach here, before the callee's null check is reached.
        /// </summary>
        private static void add_enum_define(MySql.Data.MySqlClient.MySqlConnection conn, string enum_name, string sheet_name, string category, int ct_setting_id, Dictionary<byte, String> dic)
        {
            Dictionary<ushort, String> dic2 = new Dictionary<ushort, String>();
            foreach (KeyValuePair<byte, String> kv in dic)
            {
                dic2[kv.Key] = kv.Value;
            }
            add_enum_define(conn, enum_name, sheet_name, category, ct_setting_id, dic2);
        }
        /// <summary>
        /// Inserts one enum definition row and returns its new def_id.
        /// </summary>
        private static int add_enum_define(MySql.Data.MySqlClient.MySqlConnection conn, string enum_name, string sheet_name, string category, int ct_setting_id)
        {

            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_enum_define (enum_name, sheet_name, category, ct_setting_id) ");
            sb.Append("values (@enum_name, @sheet_name, @category, @ct_setting_id) ");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@enum_name", enum_name);
            cmd.Parameters.AddWithValue("@sheet_name", sheet_name);
            cmd.Parameters.AddWithValue("@category", category);
            cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);
            cmd.ExecuteNonQuery();

            // Read right after the insert, so the items inserted next attach to this definition.
            int def_id = LAST_INSERT_ID(conn);
            return def_id;
        }
        /// <summary>
        /// Links one image file to one setting.
        /// </summary>
        private static void add_cust_img_file_mapping(MySql.Data.MySqlClient.MySqlConnection conn, int ct_setting_id, int img_file_id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_cust_img_fm (ct_setting_id, img_file_id) values (@ct_setting_id, @img_file_id)");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@ct_setting_id", ct_setting_id);
            cmd.Parameters.AddWithValue("@img_file_id", img_file_id);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Inserts one image file row. The caller reads its id right afterwards for the link row.
        /// </summary>
        private static void add_img_file_data(MySql.Data.MySqlClient.MySqlConnection conn, string img_name, byte[] img_data)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("insert into r_img_file (img_name, img_data) values (@img_name, @img_data)");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@img_name", img_name);
            cmd.Parameters.AddWithValue("@img_data", img_data);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns the id MySQL last generated on this connection. The value is kept per
        /// connection, so the helper must run on the same connection right after the insert; any
        /// insert in between replaces it. For a multi-row INSERT … SELECT it gives the id of the
        /// first row inserted.
        /// </summary>
        static private int LAST_INSERT_ID(MySql.Data.MySqlClient.MySqlConnection conn)
        {
            MySql.Data.MySqlClient.MySqlDataAdapter da = new MySql.Data.MySqlClient.MySqlDataAdapter();
            da.SelectCommand = new MySql.Data.MySqlClient.MySqlCommand();
            da.SelectCommand.CommandText = "SELECT LAST_INSERT_ID()";
            da.SelectCommand.Connection = conn;
            da.SelectCommand.CommandType = System.Data.CommandType.Text;

            DataTable dt = new DataTable();
            da.Fill(dt);

            // An empty result is reported as an error rather than returning a default id.
            if (dt.Rows.Count == 0)
            {
                throw new Exception("LAST_INSERT_ID not found");
            } object o = dt.Rows[0][0];
            _log.log("LAST_INSERT_ID=" + o.ToString());
            return Convert.ToInt32(o);
        }
        /// <summary>
        /// Clears the active flag of the project's earlier settings that share the new setting's
        /// version key. Settings of any other type are left unchanged.
        /// </summary>
        private static void clear_cust_setting_active(MySql.Data.MySqlClient.MySqlConnection conn, R_CUST_SETTING rcs)
        {
            // For CT, the key is project plus the three customer version parts, the same key
            // is_exist_cust_setting checks.
            if (rcs.setting_type == R_CUST_SETTING.SettingType.CT)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("update r_cust_setting set is_active='' where project_id=@project_id and cust_version=@cust_version and cust_sub_version=@cust_sub_version and cust_sub2_version=@cust_sub2_version ");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.AddWithValue("@project_id", rcs.project_id);
                cmd.Parameters.AddWithValue("@cust_version", rcs.cust_version);
                cmd.Parameters.AddWithValue("@cust_sub_version", rcs.cust_sub_version);
                cmd.Parameters.AddWithValue("@cust_sub2_version", rcs.cust_sub2_version);
                cmd.ExecuteNonQuery();
            }
            else if (rcs.setting_type == R_CUST_SETTING.SettingType.DP)
            {
                StringBuilder sb = new StringBuilder();
                // For DP, the key is project plus dsp_tbl_version. The flag is set to '', which
                // fails every is_active='Y' filter, just as 'N' would.
                sb.Append("update r_cust_setting set is_active='' where project_id=@project_id and dsp_tbl_version=@dsp_tbl_version ");

                MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                cmd.CommandText = sb.ToString();
                cmd.Connection = conn;
                cmd.CommandType = System.Data.CommandType.Text;

                cmd.Parameters.AddWithValue("@project_id", rcs.project_id);
                cmd.Parameters.AddWithValue("@dsp_tbl_version", rcs.dsp_tbl_version);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Inserts the header row of a new setting. It is always active, and its user and time come
        /// from the object rather than the process identity.
        /// </summary>
        private static void add_cust_setting_summ(MySql.Data.MySqlClient.MySqlConnection conn, R_CUST_SETTING rcs)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO r_cust_setting ");
            sb.Append("(project_id, cust_version, cust_sub_version, cust_sub2_version, dsp_tbl_version, comment_text, param_num, lm_user, lm_time, is_active, setting_type, display_template_name, image_version) ");
            sb.Append("VALUES (");
            sb.Append("@project_id,@cust_version,@cust_sub_version,@cust_sub2_version,@dsp_tbl_version,@comment_text,@param_num,@lm_user,@lm_time,@is_active,@setting_type,@display_template_name,@image_version ");
            sb.Append(")");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            cmd.Parameters.AddWithValue("@project_id", rcs.project_id);
            cmd.Parameters.AddWithValue("@cust_version", rcs.cust_version);
            cmd.Parameters.AddWithValue("@cust_sub_version", rcs.cust_sub_version);
            cmd.Parameters.AddWithValue("@cust_sub2_version", rcs.cust_sub2_version);
            cmd.Parameters.AddWithValue("@dsp_tbl_version", rcs.dsp_tbl_version);
            cmd.Parameters.AddWithValue("@comment_text", rcs.comment_text);
            cmd.Parameters.AddWithValue("@param_num", rcs.param_num);
            cmd.Parameters.AddWithValue("@lm_user", rcs.lm_user);
            cmd.Parameters.AddWithValue("@lm_time", rcs.lm_time);
            // Always "Y". clear_cust_setting_active has already deactivated older settings with
            // the same key.
            cmd.Parameters.AddWithValue("@is_active", "Y");
            cmd.Parameters.AddWithValue("@setting_type", rcs.setting_type.ToString());
            cmd.Parameters.AddWithValue("@display_template_name", rcs.display_template_name);
            cmd.Parameters.AddWithValue("@image_version", rcs.image_version);
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Inserts every UI item of a new setting, numbering seq from 1 in list order.
        /// </summary>
        private static void add_cust_setting_detail(MySql.Data.MySqlClient.MySqlConnection conn, R_CUST_SETTING rcs, List<MMI_Excel2XML.UI_Setting_Item> list)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO r_cust_item ");
            sb.Append("(ct_setting_id, seq, supported, cust_id, display_tree, category, display_category, data_type, display_type, ");
            sb.Append("name_, display_name, width, default_value, help_,enum_, visible_, dimension, unit, display_description, description_, max_value, ");
            sb.Append("min_vaule, group_, user_value_l, user_value_r) ");
            sb.Append("VALUES( ");
            sb.Append("@ct_setting_id,@seq,@supported,@cust_id,@display_tree,@category,@display_category,@data_type,@display_type, ");
            sb.Append("@name_,@display_name,@width,@default_value,@help_,@enum_,@visible_,@dimension,@unit,@display_description,@description_,@max_value, ");
            sb.Append("@min_vaule,@group_,@user_value_l,@user_value_r)");

            MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
            cmd.CommandText = sb.ToString();
            cmd.Connection = conn;
            cmd.CommandType = System.Data.CommandType.Text;

            // The counter is increased before use, so the first item gets seq 1 and n items get 1
            // to n.
            int i = 0;
            foreach (MMI_Excel2XML.UI_Setting_Item ui in list)
            {
                cmd.Parameters.Clear();
                i++;
                cmd.Parameters.AddWithValue("@ct_setting_id", rcs.ct_setting_id);
                cmd.Parameters.AddWithValue("@seq", i);
                cmd.Parameters.AddWithValue("@supported", ui.Supported);
                cmd.Parameters.AddWithValue("@cust_id", ui.CUST_ID);
                cmd.Parameters.AddWithValue("@display_tree", ui.Display_Tree);
                cmd.Parameters.AddWithValue("@category", ui.category);
                cmd.Parameters.AddWithValue("@display_category", ui.Display_Category);
                cmd.Parameters.AddWithValue("@data_type", ui.type);
                cmd.Parameters.AddWithValue("@display_type", ui.Display_Type);
                cmd.Parameters.AddWithValue("@name_", ui.name);
                cmd.Parameters.AddWithValue("@display_name", ui.Display_name);
                cmd.Parameters.AddWithValue("@width", ui.width);
                cmd.Parameters.AddWithValue("@default_value", ui.default_value);
                cmd.Parameters.AddWithValue("@help_", ui.help);
                cmd.Parameters.AddWithValue("@enum_", ui.enum_);
                cmd.Parameters.AddWithValue("@visible_", ui.Visible);
                cmd.Parameters.AddWithValue("@dimension", ui.Dimension);
                cmd.Parameters.AddWithValue("@unit", ui.unit);
                cmd.Parameters.AddWithValue("@display_description", ui.Display_Description);
                cmd.Parameters.AddWithValue("@description_", ui.Description);
                cmd.Parameters.AddWithValue("@max_value", ui.Max);
                cmd.Parameters.AddWithValue("@min_vaule", ui.Min);
                cmd.Parameters.AddWithValue("@group_", ui.Group);
                // The user values follow the same rule as add_display_item. For example, a null
                // User_Values with User_Value "5" gives left "5" and right "".
                cmd.Parameters.AddWithValue("@user_value_l", ui.User_Values == null ? ui.User_Value : (ui.User_Values.Length == 0 ? "" : ui.User_Values[0]));
                cmd.Parameters.AddWithValue("@user_value_r", ui.User_Values == null ? "" : (ui.User_Values.Length > 1 ? ui.User_Values[1] : ""));

                cmd.ExecuteNonQuery();
            }
        }
    }
}
