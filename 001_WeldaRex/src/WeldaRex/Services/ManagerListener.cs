/*
 * Reads and writes MySQL tables through static methods. Query methods build SQL text with
 * StringBuilder, pass it to ExpressionAdvisorMapper.CancelAdapter and return the DataTable, or a
 * flag, list, dictionary or byte array taken from it. Write methods open a connection with
 * ExpressionAdvisorMapper.FillState, begin a transaction, run private helpers on that same open
 * connection and commit; on an exception they try a rollback, usually report through
 * m_TokenListener, rethrow, and close in finally. FindState reads the last identity generated on
 * the connection, so the order of inserts and FindState calls decides which ids get linked. Two
 * static fields, set once by the static constructor, are shared.
 */
namespace WeldaRex.Services
{
    using WeldaRex.Rules;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Security.Principal;
    using System.Text;
    using WeldaRex.Mappers;
    using WeldaRex.Consumers;
    using CompositionEventState = WeldaRex.Consumers.AdvisorVisitor.CompositionEventState;
    using LantaDex.Definitions;
    using RepositoryField = WeldaRex.Resolver.RepositoryField;
    using WeldaRex.Pools;
    using MySql.Data.MySqlClient;
    using WeldaRex.Filters;
    using WatcherFieldWatcher = LantaDex.Composer.ObserverListener.WatcherFieldWatcher;

    /// <summary>
    /// Every member except the instance constructor is static, so callers use the type directly.
    /// The static constructor fills the two shared fields before any method runs.
    /// </summary>
    public class ManagerListener
    {
        /// <summary>
        /// Error and log sink created once through HelperField.CalculateError. The writers hand
        /// failures to its CompareError method. DestroyState, AssetState and FindState write trace
        /// lines through its log method.
        /// </summary>
        static HelperField m_TokenListener;
        static string utilsListener;
        /// <summary>
        /// Reads the sys_master entries of master_type LN_SW and renames master_id to sw_type and
        /// remark to sw_name, so callers get a code/label list. The order comes from type_rank
        /// ascending.
        /// </summary>
        public static DataTable ReflectCandidate()
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select master_id as sw_type,remark as sw_name from sys_master where master_type='LN_SW' order by type_rank asc ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Sets opr_status 1 on the current process account's sys_user_opr row and stamps modifyby
        /// and modifydate, all in its own transaction. A def_low of zero or less returns at once,
        /// so no connection is opened and nothing is written. For example, 0 or -5 do nothing,
        /// while 3 runs the update.
        /// </summary>
        public static void UpdateCandidate(int def_low)
        {
            if (def_low <= 0)
                return;
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                // The timestamp is taken once, before connecting. The modifydate written is
                // therefore the moment the call started, not the moment the statement ran.
                DateTime localDatetime = DateTime.Now;
                conn = ExpressionAdvisorMapper.FillState();
                // The transaction wraps a single statement. If ExecuteNonQuery throws, the catch
                // below can roll it back.
                trans = conn.BeginTransaction();

                StringBuilder SQL = new StringBuilder();
                SQL.Append("UPDATE sys_user_opr SET opr_status = 1,modifyby = @modifyby, modifydate = @modifydate WHERE user_id = @user_id ");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();

                // The process account name fills both the WHERE key and modifyby. Only the row
                // whose user_id equals that name is touched. If none matches, zero rows change and
                // the call still commits without error.
                sqlCmd.Parameters.AddWithValue("@user_id", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifyby", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifydate", localDatetime);
                sqlCmd.Parameters.AddWithValue("@version_item", def_low);
                sqlCmd.ExecuteNonQuery();

                trans.Commit();
            }
            catch (Exception err)
            {
                // The rollback has its own try, so a failing rollback (for example on a dropped
                // connection) is only logged. The exception rethrown afterwards is still the
                // original one from the update.
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex1)
                {
                    m_TokenListener.CompareError(ex1);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                // Runs on success and on failure. conn is still null when FillState itself threw,
                // which is why Close is guarded.
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Sets opr_status on every sys_master row whose sw_id is in the list, inside its own
        /// transaction. ExpressionAdvisorMapper.SetAdapter turns the id list into the text placed
        /// inside IN (...), while the status travels as a parameter. outputsecond true writes "1"
        /// and false writes "0". For example, first = [3, 7] with true sets opr_status '1' on rows
        /// 3 and 7.
        /// </summary>
        public static void DestroyCandidate(List<int> first, bool outputsecond)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                DateTime localDatetime = DateTime.Now;
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                StringBuilder SQL = new StringBuilder();
                SQL.Append("UPDATE sys_master SET opr_status = @opr_status WHERE sw_id IN ("
                    + ExpressionAdvisorMapper.SetAdapter(first) + ")");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();

                // The flag is sent as the string "1" or "0", not as a boolean parameter.
                sqlCmd.Parameters.AddWithValue("@opr_status", outputsecond == true ? "1" : "0");
                sqlCmd.ExecuteNonQuery();

                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                // Both the rollback failure, if any, and the original error are reported before
                // the original exception goes back to the caller.
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Works like DestroyCandidate but on active_status. sys_master rows whose sw_id appears in
        /// task get "1" when iscaller is true and "0" otherwise. Everything runs in one transaction
        /// that commits only if the single UPDATE succeeds.
        /// </summary>
        public static void CallCandidate(List<int> task, bool iscaller)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                DateTime localDatetime = DateTime.Now;
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                StringBuilder SQL = new StringBuilder();
                SQL.Append("UPDATE sys_master SET active_status = @active_status WHERE sw_id IN ("
                    + ExpressionAdvisorMapper.SetAdapter(task) + ")");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();

                sqlCmd.Parameters.AddWithValue("@active_status", iscaller == true ? "1" : "0");
                sqlCmd.ExecuteNonQuery();

                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Answers whether sys_master holds an LN_TYPE entry whose master_id equals config once any
        /// prefix up to and including the first '-' is dropped. For example, "AB-12" checks "12",
        /// "A-B-C" checks "B-C", and "12" is checked as is. A null config throws
        /// NullReferenceException at IndexOf before any query runs.
        /// </summary>
        public static bool VisitCandidate(string config)
        {
            if (config.IndexOf("-") != -1)
            {
                config = config.Substring(config.IndexOf("-") + 1);
            }
            StringBuilder QUERY = new StringBuilder();
            // The remaining text goes through EscapeValue before it is placed between quotes. The
            // result is true as soon as at least one row comes back.
            QUERY.Append("select remark from sys_master where master_type='LN_TYPE' and master_id='" + EscapeValue(config) + "' ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString()).Rows.Count > 0;
        }
        /// <summary>
        /// Builds a pick list from three parts joined by UNION. The first part is the live t_login
        /// rows whose sw_type equals param. The second is a placeholder row with sw_id -1 and a
        /// fixed label. The third is the live t_login rows whose sw_type equals result_offset.
        /// Plain UNION removes duplicate rows, so a login matching both types appears once.
        /// </summary>
        public static DataTable NewCandidate(int param, int result_offset)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("(select distinct m.sw_id,m.sw_name,sw_us_channel,sw_img ");
            QUERY.Append("from t_login as m ");
            // A row counts as live when deleteflag is NULL or -1: coalesce maps NULL to -1, so
            // both pass this test and any other flag value drops the row. Most readers in this
            // class use the same test.
            QUERY.Append("where coalesce(m.deleteflag,-1)=-1 ");
            QUERY.Append("and sw_type = '" + param + "' ");
            QUERY.Append("order by m.sw_type,m.sw_name) ");
            QUERY.Append("union ");
            // The placeholder is selected from the join of sys_user_opr and t_login, so it only
            // appears when at least one user_id matches between them. Its sw_id is the text "-1"
            // and its channel and image columns are NULL.
            QUERY.Append("(select convert(-1, char) as sw_id, '" + "請選擇" + "' as sw_name,null as sw_us_channel,null as sw_img "
                + "from sys_user_opr m5 join t_login m6 "
                + "where m5.user_id = m6.user_id) union "
                + "select m.sw_id,m.sw_name,sw_us_channel,sw_img ");
            QUERY.Append("from t_login as m ");
            QUERY.Append("where coalesce(m.deleteflag,-1)=-1 ");
            QUERY.Append("and sw_type = '" + result_offset + "'  ");
            // This ORDER BY applies to the combined result of the unions, not only to the last
            // SELECT.
            QUERY.Append("order by sw_id ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Lists each distinct product id and name from IPRODUCT whose row is live (deleteflag NULL
        /// or -1), ordered by prod_id.
        /// </summary>
        public static DataTable PostCandidate()
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select distinct prod_id,prod_name ");
            QUERY.Append("from IPRODUCT where coalesce(deleteflag,-1)=-1 ");
            QUERY.Append("order by prod_id ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Looks up the first t_login sw_id whose sw_type and sw_password match and returns it as
        /// an int. When nothing matches it returns -1, so callers must read -1 as "not found". For
        /// example, type 2 with a matching password on a row whose sw_id is 15 yields 15.
        /// </summary>
        public static int RunCandidate(int removeDEFAt, string cont)
        {
            StringBuilder QUERY = new StringBuilder();
            // Because of LIMIT 1, when several rows share the same type and password, whichever
            // row the server returns first is used.
            QUERY.Append("SELECT sw_id FROM t_login WHERE sw_type = '" + removeDEFAt + "' AND sw_password = '" + EscapeValue(cont) + "' LIMIT 1");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());

            if (resultDt.Rows.Count > 0)
            {
                return Convert.ToInt32(resultDt.Rows[0]["sw_id"]);
            }
            else
                return -1;
        }
        /// <summary>
        /// Produces the LN_DR cause list for sw_type var1size and then adds stored bodies to it.
        /// The first query unions live sys_master LN_DR entries that m_exception.sw_cause links to
        /// with a placeholder row whose sw_item is -1. A second query loads the live m_log rows of
        /// one version. Both tables are keyed the same way, and matching rows get append_body_hex
        /// and append_body_str copied across.
        /// </summary>
        public static DataTable SelectCandidate(int var1size)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select distinct sw_item, sw_name, sw_cause, sw_type ");
            QUERY.Append("from sys_master ");
            QUERY.Append("WHERE coalesce(deleteflag, - 1) = - 1 ");
            QUERY.Append("AND master_type = 'LN_DR' ");
            // CONVERT(sw_id, CHAR) turns the numeric id into text, so it can be compared with the
            // sw_cause values stored in m_exception.
            QUERY.Append("AND CONVERT(sw_id, CHAR) IN ( SELECT sw_cause FROM m_exception WHERE sw_type = "
                + var1size + " AND coalesce(deleteflag, - 1) = - 1) ");
            QUERY.Append("order by sw_type,sw_name ");
            QUERY.Append("union ");
            QUERY.Append("(select convert(-1, char) as sw_item, '" + "請選擇" + "' as sw_name, -1 as sw_cause, null as sw_type ");
            QUERY.Append("order by sw_item) ");
            QUERY.Append("union  ");
            QUERY.Append("select distinct sw_item, sw_name, sw_cause, sw_type ");
            QUERY.Append("from sys_master ");
            QUERY.Append("where coalesce(deleteflag,-1)=-1 ");
            QUERY.Append("and master_type = 'LN_DR' ");
            // This third branch differs from the first only by skipping m_exception rows whose
            // sw_cause is -1.
            QUERY.Append("and CONVERT(sw_id, CHAR) in (select sw_cause from m_exception where sw_cause != -1 "
                + "and sw_type = "
                + var1size + " and coalesce(deleteflag,-1)=-1) ");
            QUERY.Append("order by sw_type,sw_name ");
            DataTable funcDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());

            // The version whose m_log rows feed the merge comes from the static value
            // ReaderConsumerListener.procListener, not from var1size.
            int serverFlag = LantaDex.Listeners.ReaderConsumerListener.procListener;
            StringBuilder QUERY1 = new StringBuilder();
            QUERY1.Append("SELECT prod_id, rule_id, last_end FROM m_log ");
            QUERY1.Append("WHERE version_item IN (" + serverFlag + ") AND coalesce(deleteflag, - 1) = - 1 ");

            DataTable dtb = ExpressionAdvisorMapper.CancelAdapter(QUERY1.ToString());
            Dictionary<string, DataRow> dict = new Dictionary<string, DataRow>();

            // The lookup is built first, so the merge below needs a single pass. A key is prod_id
            // + "-" + rule_id, or last_end alone when rule_id is empty. For example, "P1" with
            // "R2" gives "P1-R2", while rule_id "" with last_end "X9" gives "X9". Two m_log rows
            // with the same key abort the whole call with an exception naming the key.
            foreach (DataRow dr in dtb.Rows)
            {
                String prodId = dr["prod_id"].ToString();
                String ruleId = dr["rule_id"].ToString();
                String prod = dr["last_end"].ToString();
                String key = ruleId.Length == 0 ? prod : prodId + "-" + ruleId;
                if (dict.ContainsKey(key))
                {
                    throw new Exception("明細鍵值重複: " + key);
                }
                dict[key] = dr;
            }
            // Rows of the cause list are keyed by the same rule. A row whose key has no m_log
            // entry is left unchanged. A match overwrites its two body columns with the m_log
            // values.
            foreach (DataRow dr in funcDt.Rows)
            {
                string prodId = dr["prod_id"].ToString();
                String ruleId = dr["rule_id"].ToString();
                String prod = dr["last_end"].ToString();
                String key = ruleId.Length == 0 ? prod : prodId + "-" + ruleId;
                if (!dict.ContainsKey(key))
                {
                    continue;
                }
                DataRow dr2 = dict[key];
                dr["append_body_hex"] = dr2["append_body_hex"];
                dr["append_body_str"] = dr2["append_body_str"];
            }
            return funcDt;
        }
        /// <summary>
        /// Returns the distinct tag values of the live m_log rows of version v, as strings in tag
        /// order. The version column is cast to a signed integer before the IN test, and a result
        /// with no rows yields an empty list.
        /// </summary>
        public static List<string> StopCandidate(int v)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select distinct tag ");
            QUERY.Append("from m_log ");
            QUERY.Append("where coalesce(deleteflag,-1)=-1 and cast(version_item as signed)in (" + v + ")");
            QUERY.Append("order by tag ");
            List<String> tagList = new List<String>();
            DataTable dtb = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            foreach (DataRow dr in dtb.Rows)
            {
                tagList.Add(dr["tag"].ToString());
            }
            return tagList;
        }
        /// <summary>
        /// Splits pred into two groups in one pass. Entries with a non-empty infoCandidate are
        /// written by AssetCandidate; all others are written by InitCandidate under version
        /// column_item. Both run on the same connection and transaction, so either both groups are
        /// stored or, on any failure, neither is. Input order is kept within each group.
        /// </summary>
        public static void ConcatCandidate(int column_item, List<WatcherFieldWatcher> pred)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                List<WatcherFieldWatcher> setulist = new List<WatcherFieldWatcher>();
                List<WatcherFieldWatcher> processlist = new List<WatcherFieldWatcher>();

                foreach (var task in pred)
                {
                    // A null infoCandidate and an empty one both send the entry to the second
                    // group.
                    if (task.infoCandidate != null && task.infoCandidate.Length > 0)
                    {
                        setulist.Add(task);
                    }
                    else
                    {
                        processlist.Add(task);
                    }
                }
                // AssetCandidate runs first and returns early for an empty group. InitCandidate
                // has no such check, but with an empty list its loop simply runs nothing.
                AssetCandidate(conn, setulist);
                InitCandidate(conn, column_item, processlist);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Upserts one config_reset row per entry, using a single command whose parameters are
        /// cleared and refilled for each entry. The version comes from offsetcust and data_order is
        /// always -1. On a duplicate key, every column except version_item, data_order and item_pos
        /// is overwritten with the entry's values.
        /// </summary>
        private static void InitCandidate(MySqlConnection v, int offsetcust, List<WatcherFieldWatcher> comp)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO config_reset (");
            SQL.Append("version_item, data_order, item_pos, item_val, item_type, item_limit, rec, hex_str, content, body_str) ");
            SQL.Append("VALUES(@version_item, @data_order, @item_pos, @item_val, @item_type, @item_limit, @rec, @hex_str, @content, @body_str)");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("item_val = @item_val, item_type = @item_type, item_limit = @item_limit, rec = @rec, hex_str = @hex_str, content = @content, body_str = @body_str ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = v;
            sqlCmd.CommandType = CommandType.Text;

            foreach (var item in comp)
            {
                // Clearing first is required because the command object is reused. Without it,
                // this entry's parameters would clash with the previous entry's parameters of the
                // same names.
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@version_item", offsetcust);
                sqlCmd.Parameters.AddWithValue("@data_order", -1);
                sqlCmd.Parameters.AddWithValue("@item_pos", item._ProcHelper);
                sqlCmd.Parameters.AddWithValue("@item_val", item.observerCandidate);
                sqlCmd.Parameters.AddWithValue("@item_type", item.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@item_limit", item._IssuerCandidate);
                sqlCmd.Parameters.AddWithValue("@rec", item._PageCandidate);
                sqlCmd.Parameters.AddWithValue("@hex_str", item._CandidateCandidate);
                sqlCmd.Parameters.AddWithValue("@content", item.m_VisitorCandidate);
                sqlCmd.Parameters.AddWithValue("@body_str", item.listenerCandidate);
                sqlCmd.Parameters.AddWithValue("@ui_opt1", item.m_StateCandidate == null ? item.m_AdapterCandidate : item.m_StateCandidate.Length > 0 ? item.m_StateCandidate[0] : "");
                sqlCmd.Parameters.AddWithValue("@ui_opt2", item.m_StateCandidate == null ? "" : item.m_StateCandidate.Length > 1 ? item.m_StateCandidate[1] : "");
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Upserts AM_STA rows for the entries that carry infoCandidate text. version_item is the
        /// literal 0 and content is an empty string, both fixed in the SQL text. On a duplicate key
        /// only body_str is replaced, so an existing row keeps its other columns. A null or empty
        /// pol returns without any database call.
        /// </summary>
        private static void AssetCandidate(MySqlConnection res, List<WatcherFieldWatcher> pol)
        {
            if (pol == null || pol.Count == 0)
                return;
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO AM_STA (");
            SQL.Append("version_item, data_order, item_pos, item_val, item_type, item_limit, rec, hex_str,ui_opt1,ui_opt2, content, body_str) ");
            SQL.Append("VALUES(0, @data_order, @item_pos, @item_val, @item_type, @item_limit, @rec, @hex_str,@ui_opt1,@ui_opt2, '', @body_str)");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("body_str = @body_str ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = res;
            sqlCmd.CommandType = CommandType.Text;
            DateTime localDatetime = DateTime.Now;

            foreach (var item in pol)
            {
                sqlCmd.Parameters.Clear();
                // These rows are written for version_item 0, with data_order -1 as in InitCandidate.
                sqlCmd.Parameters.AddWithValue("@data_order", -1);
                sqlCmd.Parameters.AddWithValue("@item_pos", item._ProcHelper);
                sqlCmd.Parameters.AddWithValue("@item_val", item.observerCandidate);
                sqlCmd.Parameters.AddWithValue("@item_type", item.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@item_limit", item._IssuerCandidate);
                sqlCmd.Parameters.AddWithValue("@rec", item._PageCandidate);
                sqlCmd.Parameters.AddWithValue("@hex_str", item._CandidateCandidate);
                // m_StateCandidate must be non-null and hold at least two entries. Otherwise this
                // indexing throws, and the caller's transaction is rolled back, including rows
                // already written for earlier entries.
                sqlCmd.Parameters.AddWithValue("@ui_opt1", item.m_StateCandidate[0]);
                sqlCmd.Parameters.AddWithValue("@ui_opt2", item.m_StateCandidate[1]);
                sqlCmd.Parameters.AddWithValue("@body_str", item.infoCandidate);

                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Chooses between insert and update for a single entry. It looks for an m_log row with
        /// version_item defmax, rule_id equal to _ProcHelper and last_end equal to
        /// observerCandidate. With no match the entry goes to CalcCandidate as the insert list;
        /// with a match it goes as the update list. The lookup runs through CancelAdapter, not on
        /// CalcCandidate's connection.
        /// </summary>
        public static void DefineCandidate(int defmax, WatcherFieldWatcher pred)
        {
            List<WatcherFieldWatcher> comlist = new List<WatcherFieldWatcher>();
            comlist.Add(pred);
            if (ExpressionAdvisorMapper.CancelAdapter("SELECT sw_id FROM m_log WHERE version_item = " + defmax + " AND rule_id = '" + EscapeValue(pred._ProcHelper) + "' AND last_end = '" + EscapeValue(pred.observerCandidate) + "'  LIMIT 1").Rows.Count == 0)
            {
                // The other list is passed as null. OrderCandidate and RestartCandidate both
                // return early on null, so only one of them writes.
                CalcCandidate(defmax, comlist, null);
            }
            else
            {
                CalcCandidate(defmax, null, comlist);
            }
        }
        /// <summary>
        /// Inserts one m_log row and returns its generated id. Inside the transaction it first
        /// throws if an m_log row already has version_item indexspec and item_val reg_length. It
        /// then inserts prod_id template, rule_id task2, the process account, the current time and
        /// reg_length as version_item. Finally it reads the new id with FindState and commits.
        /// </summary>
        public static int InvokeCandidate(int indexspec, int reg_length, string template, string task2)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            int newItemId = -1;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                // RevertState runs the check on conn, so it sees the same transaction that the
                // insert will use.
                DataTable dt = ExpressionAdvisorMapper.RevertState(conn, "SELECT sw_id FROM m_log WHERE version_item = " + indexspec + " AND item_val = " + reg_length + " LIMIT 1");
                if (dt.Rows.Count > 0)
                    throw new Exception("系統設定類別序號重複: " + reg_length);

                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO m_log ");
                SQL.Append("SET prod_id=@prod_id,rule_id=@rule_id,user_id=@user_id,modifydate=@modifydate,version_item=@type ");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();

                sqlCmd.Parameters.AddWithValue("@prod_id", template);
                sqlCmd.Parameters.AddWithValue("@rule_id", task2);
                sqlCmd.Parameters.AddWithValue("@user_id", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifydate", DateTime.Now);
                sqlCmd.Parameters.AddWithValue("@type", reg_length);
                sqlCmd.ExecuteNonQuery();

                // FindState must follow the INSERT directly on this connection, because it reads
                // the connection's last generated identity. Another insert placed in between would
                // make it return that insert's id instead.
                newItemId = FindState(conn);

                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            // This line is reached only after a successful commit, because every failure path
            // rethrows. So the initial -1 is never what callers receive.
            return newItemId;
        }
        /// <summary>
        /// Resets the current process account in one transaction. Its t_login rows get opr_status 1
        /// with modifier and time, and its sys_user_opr rows get err_cnt 0. If the second update
        /// fails, the first is rolled back with it.
        /// </summary>
        public static void LogoutCandidate()
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                StringBuilder SQL = new StringBuilder();
                SQL.Append("UPDATE t_login SET opr_status = 1,modifyby = @modifyby, modifydate = @modifydate WHERE user_id = @user_id ");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();

                sqlCmd.Parameters.AddWithValue("@user_id", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifyby", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifydate", DateTime.Now);
                sqlCmd.ExecuteNonQuery();

                // A new builder and a new command are created for the second statement, so no
                // parameters from the first update carry over.
                SQL = new StringBuilder();
                SQL.Append("UPDATE sys_user_opr SET err_cnt=0 WHERE user_id =@user_id ");

                sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@user_id", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifydate", DateTime.Now);
                sqlCmd.ExecuteNonQuery();

                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Inserts one SO_INT row with product col, rule third, cause task, the process account and
        /// the current time, and commits it in its own transaction.
        /// </summary>
        public static void CountCandidate(int task, string col, string third)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO SO_INT ");
                SQL.Append("SET prod_id=@prod_id,rule_id=@rule_id,user_id=@user_id,modifydate=@modifydate,sw_cause=@sw_cause ");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.Clear();

                sqlCmd.Parameters.AddWithValue("@prod_id", col);
                sqlCmd.Parameters.AddWithValue("@rule_id", third);
                sqlCmd.Parameters.AddWithValue("@user_id", utilsListener);
                sqlCmd.Parameters.AddWithValue("@modifydate", DateTime.Now);
                sqlCmd.Parameters.AddWithValue("@sw_cause", task);
                sqlCmd.ExecuteNonQuery();

                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Runs OrderCandidate, which upserts new m_log rows, and then RestartCandidate, which
        /// updates existing ones, in one transaction. Either list may be null or empty and is then
        /// skipped. RestartCandidate throws when it cannot find a previous row, and that failure
        /// also undoes the inserts OrderCandidate has just made.
        /// </summary>
        public static void CalcCandidate(int info_length, List<WatcherFieldWatcher> ivk, List<WatcherFieldWatcher> template)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                OrderCandidate(conn, info_length, ivk);
                RestartCandidate(conn, info_length, template);

                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Upserts one m_log row per entry under version reg_min, taking rule_id from _ProcHelper
        /// and prod_id from observerCandidate. On a duplicate key, the body, tag, cause, type,
        /// item, user and time columns are overwritten. All rows of one call share the single
        /// modifydate taken before the loop.
        /// </summary>
        private static void OrderCandidate(MySqlConnection value, int reg_min, List<WatcherFieldWatcher> consumer)
        {
            if (consumer == null || consumer.Count == 0)
                return;
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO m_log ");
            SQL.Append("(version_item,rule_id,prod_id,append_body_str,append_body_hex,tag,sw_cause,sw_type,sw_item,user_id,modifydate) ");
            SQL.Append("values(@version_item,@rule_id,@prod_id,@append_body_str,@append_body_hex,@tag,@sw_cause,@sw_type,@sw_item,@user_id,@modifydate) ");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("append_body_str = @append_body_str,append_body_hex = @append_body_hex,tag = @tag,sw_cause = @sw_cause,sw_type = @sw_type,sw_item = @sw_item,user_id = @user_id, modifydate = @modifydate ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = value;
            sqlCmd.CommandType = CommandType.Text;
            DateTime localDatetime = DateTime.Now;

            foreach (var item in consumer)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@version_item", reg_min);
                sqlCmd.Parameters.AddWithValue("@rule_id", item._ProcHelper);
                sqlCmd.Parameters.AddWithValue("@prod_id", item.observerCandidate);
                sqlCmd.Parameters.AddWithValue("@append_body_str", item.definitionHelper);
                sqlCmd.Parameters.AddWithValue("@append_body_hex", item.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@tag", item.listenerCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_cause", item.publisherCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_type", item.annotationCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_item", item.m_VisitorCandidate);
                sqlCmd.Parameters.AddWithValue("@user_id", item.roleCandidate);
                sqlCmd.Parameters.AddWithValue("@app_stamp", item._ConsumerCandidate);
                sqlCmd.Parameters.AddWithValue("@app_facility", item.helperCandidate);
                // The user_id parameter is first filled from roleCandidate and then overwritten
                // here. The stored user_id is therefore the process account name, not the entry's
                // value.
                sqlCmd.Parameters["@user_id"].Value = utilsListener;
                sqlCmd.Parameters.AddWithValue("@modifydate", localDatetime);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Updates existing m_log rows in two passes. The first pass finds, for every entry, the
        /// sw_id of the m_log row with version_item previousivk and the entry's rule_id and
        /// last_end, and stores it in iteratorCandidate. The second pass updates those rows by
        /// sw_id. Because every lookup runs before any update, one missing row stops the call
        /// before this method changes anything.
        /// </summary>
        private static void RestartCandidate(MySqlConnection spec, int previousivk, List<WatcherFieldWatcher> role)
        {
            if (role == null || role.Count == 0)
                return;
            foreach (var item in role)
            {
                string queryvar1vis = "SELECT sw_id FROM m_log WHERE version_item = " + previousivk + " AND rule_id = '" + EscapeValue(item._ProcHelper) + "' AND last_end = '" + EscapeValue(item.observerCandidate) + "' LIMIT 1";
                var dtPrev = ExpressionAdvisorMapper.RevertState(spec, queryvar1vis);
                if (dtPrev.Rows.Count > 0)
                {
                    // The id is kept as text and later bound to @sw_id. The entry object itself is
                    // modified, so callers see iteratorCandidate set after the call.
                    item.iteratorCandidate = dtPrev.Rows[0]["sw_id"].ToString();
                }
                else
                {
                    // The message carries the rule id, the last_end value and the version, so the
                    // missing link can be traced.
                    throw new Exception("上一版找不到連動代號: " + item._ProcHelper + "-" + item.observerCandidate + ",版次=" + previousivk);
                }
            }
            StringBuilder SQL = new StringBuilder();
            SQL.Append("UPDATE m_log ");
            SQL.Append("SET append_body_str = @append_body_str, append_body_hex = @append_body_hex, tag = @tag, sw_cause = @sw_cause, sw_type = @sw_type, sw_item = @sw_item, user_id = @user_id, modifydate = @modifydate ");
            SQL.Append("WHERE sw_id = @sw_id ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = spec;
            sqlCmd.CommandType = CommandType.Text;
            DateTime localDatetime = DateTime.Now;

            foreach (var item in role)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@append_body_str", item.definitionHelper);
                sqlCmd.Parameters.AddWithValue("@append_body_hex", item.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@tag", item.listenerCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_cause", item.publisherCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_type", item.annotationCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_item", item.m_VisitorCandidate);
                sqlCmd.Parameters.AddWithValue("@user_id", item.roleCandidate);
                sqlCmd.Parameters.AddWithValue("@app_stamp", item._ConsumerCandidate);
                sqlCmd.Parameters.AddWithValue("@app_facility", item.helperCandidate);
                // As in OrderCandidate, the process account replaces roleCandidate as the stored
                // user_id.
                sqlCmd.Parameters["@user_id"].Value = utilsListener;
                sqlCmd.Parameters.AddWithValue("@modifydate", localDatetime);
                sqlCmd.Parameters.AddWithValue("@sw_id", item.iteratorCandidate);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns the detail view of version remove_ITEMAt. It joins that version's m_exception
        /// rows to products, logins, LN_SYS_ID entries, functions, LN_DR commands and live m_log
        /// rows. Labels take the form name(id); for example, prod_name "Pump" with prod_id "P7"
        /// gives "Pump(P7)". An empty pred uses every m_exception row of the version, while a
        /// non-empty pred limits it to that sw_id.
        /// </summary>
        public static DataTable ValidateCandidate(int remove_ITEMAt, string pred = "")
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select distinct \r\n");
            QUERY.Append("c.version_item,e.DEVINFO,  \r\n");
            QUERY.Append("concat(a.prod_name,'(',a.prod_id,')') as prod_label ,  \r\n");
            QUERY.Append("concat(d.sys_name,'(',c.sw_access,')') as auth_label ,  \r\n");
            QUERY.Append("concat(f.func_name,'(',f.func_id,')') as func_label ,  \r\n");
            QUERY.Append("concat(g.cmd_name,'(',b.cmd_id,')') as cmd_label , \r\n");
            QUERY.Append("b.cmd_id,a.prod_id,d.sys_func_id,b.func_id, \r\n");
            QUERY.Append("c.sys_id,b.grp_id, b.cat_id,c.prog_id \r\n");
            QUERY.Append("from IPRODUCT as a join (select * from m_exception where version_item='" + remove_ITEMAt + "'");
            // pred defaults to "", so leaving it out skips the filter. A null pred throws at
            // Length.
            if (pred.Length > 0)
                QUERY.Append(" and sw_id = '" + EscapeValue(pred) + "'");
            QUERY.Append(") as b\r\n");
            QUERY.Append(" on a.prod_id=b.prod_id \r\n");
            QUERY.Append(" join (select * from t_login ) as c \r\n");
            QUERY.Append(" on a.prod_id=c.prod_id and b.sys_id=c.sys_id \r\n");
            QUERY.Append(" join (select * from sys_master where master_type='LN_SYS_ID') as d \r\n");
            QUERY.Append(" on b.sys_id=d.sys_id\r\n");
            QUERY.Append(" join (select * from sys_func) as f \r\n");
            QUERY.Append(" on b.func_id=f.func_id \r\n");
            QUERY.Append(" join (select * from sys_master where master_type='LN_DR') as g  \r\n");
            QUERY.Append(" on b.cmd_id=g.sw_id   \r\n");
            // Only live m_log rows take part. Since every join here is an inner join, a product
            // whose m_log rows are all flagged drops out of the whole result.
            QUERY.Append(" join (select * from m_log " +
                " where coalesce(deleteflag,-1)=-1 ) as e \r\n");
            QUERY.Append("  on c.prod_id=e.prod_id and c.rule_id=e.rule_id \r\n");
            QUERY.Append(" order by a.prod_id,d.sys_func_id,f.func_id,b.cmd_id ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Lists the login rows of version removeCONFIGAt with their live product and their
        /// function data. auth_label takes the form sys_func_id:sys_name(sw_access). A NULL
        /// expire_date is shown as '9999-12-31', so the column always holds a date text.
        /// </summary>
        public static DataTable ConnectCandidate(int removeCONFIGAt)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select distinct a.version_item,c.prod_id,c.prod_name, ");
            QUERY.Append("concat(d.sys_func_id,':',d.sys_name,'(',a.sw_access,')') as auth_label, ");
            QUERY.Append("a.sys_id,a.account, a.user_pwd, prog_id,a.prog_version,coalesce(a.expire_date,'9999-12-31') as expire_date ");
            QUERY.Append("from t_login as a ");
            QUERY.Append("join (select * from IPRODUCT where coalesce(deleteflag,-1)=-1) as c ");
            QUERY.Append("on a.prod_id=c.prod_id ");
            QUERY.Append("join (select * from sys_func) as d ");
            QUERY.Append("on a.sys_id=d.sys_id ");
            QUERY.Append("where a.version_item='" + removeCONFIGAt + "' and coalesce(deleteflag,-1)=-1 ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Marks one live m_log row of version token_end and product serv as removed by writing
        /// assetmin into its deleteflag, inside a transaction. assetmin is a byte (0 to 255), so it
        /// can never be -1. The row therefore stops passing the coalesce(deleteflag,-1)=-1 live
        /// test used by readers here.
        /// </summary>
        public static void ComputeCandidate(byte assetmin, byte token_end, string serv, List<byte> asset2)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                // LIMIT 1 restricts the update to a single row even if several live rows share the
                // version and product. CalcState runs the array entries in order on the open
                // connection.
                string[] stepArray = new string[] {
                    "UPDATE m_log SET deleteflag = '" + assetmin + "' WHERE  version_item = " + token_end
                        + " AND prod_id = '" + EscapeValue(serv) + "' AND coalesce(deleteflag,-1)=-1 LIMIT 1"
                };
                CalcState(conn, stepArray);

                StringBuilder SQL = new StringBuilder();
                SQL.Append("select a.* from m_exception as a where a.version_item=@version_item ");
                SQL.Append("and a.prod_id=@prod_id and sw_type=@sw_type and sw_cause <>-1 ");
                SQL.Append("and a.sw_cause not in (select sw_cause from m_exception "
                    + "where prod_id=@prod_id and version_item=@version_item and sw_type=@sw_type and coalesce(deleteflag,-1)=-1 and sw_item<>a.sw_item) ");
                SQL.Append("and prod_id=@prod_id and version_item=@version_item ");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;

                foreach (byte version_variable1 in asset2)
                {
                    sqlCmd.Parameters.Clear();
                    sqlCmd.Parameters.AddWithValue("@version_item", assetmin);
                    sqlCmd.Parameters.AddWithValue("@version_variable", token_end);
                    sqlCmd.Parameters.AddWithValue("@prod_id", serv);
                    sqlCmd.Parameters.AddWithValue("@sw_type", version_variable1);
                    sqlCmd.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Returns every m_exception row of each version whose db_version row has c_snver equal to
        /// sum_i, ordered by sw_type. Several matching db_version rows add their rows together.
        /// </summary>
        public static DataTable FindCandidate(int sum_i)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select c.* from db_version as b ");
            QUERY.Append("join m_exception as c on b.version_item = c.version_item where b.c_snver = " + sum_i + " order by sw_type ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Maps m_exception.last_end to item_val for the given versions. It keeps rows whose
        /// sw_cause links, as text, to an m_log row with deleteflag NULL, and drops sw_cause -1.
        /// Unlike the coalesce test, this excludes an m_log row flagged -1. When two rows share a
        /// last_end the later assignment wins, and with no ORDER BY that depends on server row
        /// order.
        /// </summary>
        public static Dictionary<string, int> RegisterCandidate(List<int> key)
        {
            Dictionary<string, int> monex2count = new Dictionary<string, int>();
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT a.last_end, a.item_val AS tdc_count ");
            QUERY.Append("FROM m_exception AS a ");
            QUERY.Append("JOIN m_log AS b ON a.sw_cause = CONVERT(b.sw_id, CHAR) ");
            QUERY.Append("WHERE a.version_item IN ( " + ExpressionAdvisorMapper.SetAdapter(key) + ")");
            QUERY.Append("AND a.sw_cause <> -1 ");
            QUERY.Append("and b.deleteflag is null ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            foreach (DataRow dr in resultDt.Rows)
            {
                string costSt = dr["last_end"].ToString();
                monex2count[costSt] = Convert.ToInt32(dr["tdc_count"]);
            }
            return monex2count;
        }
        /// <summary>
        /// Stores a credential record in one transaction. AddCandidate writes a temp_pwd row from
        /// key._ComposerCandidate and the attr bytes, then SetupCandidate writes the checkmac row
        /// from key's other fields. The primary error is rethrown without being passed to
        /// CompareError; only a failing rollback is reported.
        /// </summary>
        public static void PrintCandidate(GetterListener.WorkerFieldWatcher key, byte[] attr)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                AddCandidate(conn, key._ComposerCandidate, attr);
                SetupCandidate(conn, key);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Inserts one checkmac row from the fields of second. It works on the caller's open
        /// connection and transaction and does not commit.
        /// </summary>
        private static void SetupCandidate(MySqlConnection ident, GetterListener.WorkerFieldWatcher second)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO checkmac ");
            SQL.Append("(sys_id,server,workid,logdatetime,logrebootid,"
                + "reginfo,providerdata,version_item, item_val,enctype ) "
                + "VALUES(@sys_id,@server,@workid,@logdatetime,@logrebootid, "
                + "@reginfo,@providerdata,@version_item, @item_val,@enctype) ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = ident;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@sys_id", second.m_SystemCandidate);
            sqlCmd.Parameters.AddWithValue("@server", second.tagCandidate);
            sqlCmd.Parameters.AddWithValue("@logdatetime", second.statusCandidate);
            sqlCmd.Parameters.AddWithValue("@logrebootid", second._ProductCandidate);
            sqlCmd.Parameters.AddWithValue("@reginfo", second._RuleCandidate);
            sqlCmd.Parameters.AddWithValue("@version_item", second.m_ComparatorCandidate);
            sqlCmd.Parameters.AddWithValue("@item_val", second.m_SingletonCandidate);
            sqlCmd.Parameters.AddWithValue("@providerdata", second._ComposerCandidate);
            sqlCmd.Parameters.AddWithValue("@enctype", second.m_WorkerCandidate);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Inserts one temp_pwd row holding the text second and the raw bytes temp, on the caller's
        /// connection.
        /// </summary>
        private static void AddCandidate(MySqlConnection config, string second, byte[] temp)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO temp_pwd ");
            SQL.Append("(logpassworbody,logpassworhex) "
                + "VALUES(@logpassworbody,@logpassworhex) ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = config;
            sqlCmd.CommandType = CommandType.Text;

            sqlCmd.Parameters.AddWithValue("@logpassworbody", second);
            sqlCmd.Parameters.AddWithValue("@logpassworhex", temp);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns true when IPROG has a row at or below version serializerDatabase for product
        /// m_PublisherDatabase and prog decoratorDatabase.
        /// </summary>
        public static bool FillCandidate(DatabaseDatabase def)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select serid from IPROG ");
            QUERY.Append("where version_item<='" + def.serializerDatabase + "' ");
            QUERY.Append("and prod_id='" + def.m_PublisherDatabase + "' ");
            QUERY.Append("and prog_id='" + EscapeValue(def.decoratorDatabase) + "' ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when t_login has a row at or below version serializerDatabase whose account
        /// equals _CustomerDatabase.
        /// </summary>
        public static bool RevertCandidate(DatabaseDatabase value)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT user_pwd FROM t_login ");
            QUERY.Append("WHERE version_item<='" + value.serializerDatabase + "' ");
            QUERY.Append("AND account='" + EscapeValue(value._CustomerDatabase) + "' ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Works like RevertCandidate, but the account comes from m_ThreadDatabase and prog_id and
        /// prog_version must match as well.
        /// </summary>
        public static bool CancelState(DatabaseDatabase res)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT user_pwd FROM t_login ");
            QUERY.Append("WHERE version_item<='" + res.serializerDatabase + "' ");
            QUERY.Append("AND account='" + EscapeValue(res.m_ThreadDatabase) + "' ");
            QUERY.Append("AND prog_id='" + EscapeValue(res.annotationDatabase) + "' ");
            QUERY.Append("and prog_version='" + EscapeValue(res.m_RoleDatabase) + "' ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Looks for a t_login row at or below version rowdef with derart_type equal to cfg and
        /// prog_id equal to rule. Concatenation calls ToString on the enum, so its name is written.
        /// The prog_version test with map2 is only added for MCU_CODE, DSP_CODE and DHA_CODE; for
        /// any other kind, such as AUDIO_DATA, map2 is ignored.
        /// </summary>
        public static bool SetState(int rowdef, WeldaRex.Consumers.AdvisorVisitor.CompositionEventState cfg, string rule, string map2)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT user_id FROM t_login ");
            QUERY.Append("WHERE version_item<='" + rowdef + "' ");
            QUERY.Append("AND derart_type='" + cfg + "' ");
            QUERY.Append("AND prog_id='" + EscapeValue(rule) + "' ");
            if (cfg == CompositionEventState.MCU_CODE ||
                cfg == CompositionEventState.DSP_CODE ||
                cfg == CompositionEventState.DHA_CODE)
            {
                QUERY.Append("AND prog_version='" + EscapeValue(map2) + "' ");
            }
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when t_login has a row at or below three bounds from key: version_item
        /// instanceDatabase, interface_model m_ParserDatabase and coord _ReaderDatabase.
        /// </summary>
        public static bool PrepareState(PageDatabasePool key)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT user_pwd FROM t_login ");
            QUERY.Append("WHERE version_item<='" + key.instanceDatabase + "' ");
            QUERY.Append("AND interface_model<='" + key.m_ParserDatabase + "' ");
            QUERY.Append("AND coord<='" + key._ReaderDatabase + "' ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when IPRODUCT has any row with version_item at or below last_end.
        /// </summary>
        public static bool SortState(int last_end)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT prod_id FROM IPRODUCT WHERE version_item<=" + last_end + " ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// The one argument serves twice: as the upper bound on sw_type and as the exact
        /// opr_status. For example, 1 asks for a row with sw_type &lt;= 1 and opr_status '1'.
        /// </summary>
        public static bool WriteState(int position_item)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT sw_id FROM t_login WHERE sw_type<='" + position_item + "' AND opr_status='" + position_item + "'  ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Returns true when some t_login row has sw_password equal to the decimal text of task.
        /// </summary>
        public static bool CreateState(int task)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT sw_id FROM t_login WHERE sw_password='" + task + "'  ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count > 0;
        }
        /// <summary>
        /// Returns the append_body_hex bytes of the first m_log row for version init_offset and
        /// rule_id cont. No row throws an exception naming both values. A NULL column makes the
        /// byte[] cast throw InvalidCastException.
        /// </summary>
        public static byte[] PatchState(int init_offset, string cont)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT * FROM m_log ");
            QUERY.Append("WHERE version_item='" + init_offset + "' ");
            QUERY.Append("AND rule_id='" + EscapeValue(cont) + "' ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            if (resultDt.Rows.Count == 0)
                throw new Exception("找不到版次=" + init_offset + " 連動代號: " + cont);
            DataRow drx = resultDt.Rows[0];
            return (byte[])drx["append_body_hex"];
        }
        /// <summary>
        /// Maps rule_id to append_body_hex for the live m_log rows of one version. A later row with
        /// the same rule_id replaces an earlier one, and a NULL body makes the cast throw.
        /// </summary>
        public static Dictionary<string, byte[]> VerifyState(int insert_TASKAt)
        {
            Dictionary<string, byte[]> dict = new Dictionary<string, byte[]>();
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from m_log ");
            QUERY.Append("where version_item='" + insert_TASKAt + "'  ");
            QUERY.Append("and coalesce(deleteflag,-1)=-1 ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            foreach (DataRow dr in resultDt.Rows)
            {
                string key = dr["rule_id"].ToString();
                dict[key] = (byte[])dr["append_body_hex"];
            }
            return dict;
        }
        /// <summary>
        /// Returns the body bytes of the first live m_log row of version var1_low whose derart_type
        /// equals the name of pol. It throws with the version and the kind in the message when
        /// there is none.
        /// </summary>
        public static byte[] CustomizeState(int var1_low, WeldaRex.Consumers.AdvisorVisitor.CompositionEventState pol)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from m_log ");
            QUERY.Append("where version_item='" + var1_low + "'  ");
            QUERY.Append("and coalesce(deleteflag,-1)=-1 ");
            QUERY.Append("and derart_type='" + pol + "' ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            if (resultDt.Rows.Count > 0)
            {
                return (byte[])resultDt.Rows[0]["append_body_hex"];
            }
            else
                throw new Exception("找不到: 版次=" + var1_low + " 系統類型=" + pol);
        }
        /// <summary>
        /// Returns the IPROG rows of one version where the chosen column, prod_id and prummy_col
        /// are all non-null. A column name cannot be a bound parameter, so it is checked against
        /// three exact names first. Equals is case-sensitive here, so "Account" is rejected with an
        /// exception.
        /// </summary>
        public static DataTable PopState(int indexOf_spec, string connection)
        {
            if (!(connection.Equals("account") || connection.Equals("sw_product") || connection.Equals("prog_id")))
                throw new Exception("不合法的資料庫欄位: " + connection);
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT * FROM IPROG WHERE " + connection + " is not NULL ");
            QUERY.Append("and ");
            QUERY.Append("version_item = '" + indexOf_spec + "' ");
            QUERY.Append("and prod_id is not NULL and prummy_col is not NULL ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Lists temp_pwd file names, renamed to account, for versions from maxlast upward, in name
        /// order. The LIMIT caps the result at one million rows.
        /// </summary>
        public static DataTable DeleteState(int maxlast)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT file_name AS account ");
            QUERY.Append("FROM temp_pwd ");
            QUERY.Append("WHERE version_item >= " + maxlast + " ");
            QUERY.Append("ORDER BY file_name ASC ");
            QUERY.Append("LIMIT 1000000 ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Loads the first IPROG row of one version into a new PageDatabasePool and throws when the
        /// version has no row. The six numeric fields go through Convert.ToInt32, so a NULL in any
        /// of them throws InvalidCastException. The text fields use ToString, which turns NULL into
        /// an empty string.
        /// </summary>
        public static PageDatabasePool AwakeState(int row_config)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * ");
            QUERY.Append("from IPROG ");
            QUERY.Append("where version_item= " + row_config + " ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            if (resultDt.Rows.Count == 0)
                throw new Exception("選取總表代號發生錯誤: " + row_config);
            DataRow dr = resultDt.Rows[0];

            PageDatabasePool confrules = new PageDatabasePool();
            confrules._ObjectDatabase = Convert.ToInt32(dr["item_type"]);
            confrules._ReaderDatabase = Convert.ToInt32(dr["item_val"]);
            confrules.instanceDatabase = Convert.ToInt32(dr["version_item"]);
            confrules.m_ParserDatabase = Convert.ToInt32(dr["interface_model"]);
            confrules._BaseDatabase = Convert.ToInt32(dr["category"]);
            confrules.refDatabase = Convert.ToInt32(dr["category_count"]);
            confrules.m_WorkerDatabase = dr["yyy_minor_flag"].ToString();
            confrules.m_ParameterDatabase = dr["yyy_minor_flag2"].ToString();
            confrules._ComparatorDatabase = dr["yyy_flag"].ToString();
            confrules.m_SingletonDatabase = dr["yyy_err"].ToString();
            confrules.m_BroadcasterDatabase = dr["yyy_err_msg"].ToString();
            confrules.m_SystemDatabase = dr["func_flag"].ToString();
            confrules._StatusDatabase = dr["func_err"].ToString();
            confrules._TagDatabase = dr["account"].ToString();
            confrules.productDatabase = dr["sw_product"].ToString();
            confrules.m_RuleDatabase = dr["prog_id"].ToString();
            confrules.watcherDatabase = dr["message"].ToString();
            confrules._ComposerDatabase = dr["abend_key"].ToString();
            confrules.m_PredicateDatabase = dr["abend_desc"].ToString();
            return confrules;
        }
        /// <summary>
        /// Lists the prog_id values of one version limited to coord '0', interface_model '0' or
        /// '1', and item_val 1 or 2, sorted by prog_id.
        /// </summary>
        public static List<string> LoginState(int config_High)
        {
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter("SELECT prog_id FROM IPROG WHERE version_item = '" + config_High + "' AND coord = '0' AND ( interface_model='0' OR interface_model='1' ) AND ( item_val=1 OR item_val=2 ) ORDER BY prog_id");

            List<string> outList = new List<string>();
            foreach (DataRow dr in resultDt.Rows)
            {
                outList.Add(dr["prog_id"].ToString());
            }
            return outList;
        }
        /// <summary>
        /// Lists the t_login accounts whose version_item text equals cont, whose sw_access is at
        /// most instance_start and whose user_id is not cont, sorted by account.
        /// </summary>
        public static List<string> ManageState(int instance_start, string cont)
        {
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter("SELECT account FROM t_login WHERE version_item = '" + EscapeValue(cont) + "' AND sw_access <= " + instance_start + " AND user_id != '" + EscapeValue(cont) + "' ORDER BY account");

            List<string> outList = new List<string>();
            foreach (DataRow dr in resultDt.Rows)
            {
                outList.Add(dr["account"].ToString());
            }
            return outList;
        }
        /// <summary>
        /// Searches IPROG for one version with up to six optional equality filters. Each string
        /// filter is added only when its text is non-empty, so "" means "any", and a null throws at
        /// Length. isv6 adds LIMIT 1 after the ORDER BY, so only the first row by prod_id comes
        /// back.
        /// </summary>
        public static DataTable MapState(int indexOfi, string ivk, string role, string config2, string visitor3, string asset4, string reg5, bool isv6)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT version_item, prod_id, prummy_col1pre, prod_ver, sw_product, prog_id, prog_version, interface_model, coord, ");
            QUERY.Append("prog_path, item_type, category, category_count, yyy_flag, yyy_minor_flag, yyy_minor_flag2, yyy_err, yyy_err_msg, ");
            QUERY.Append("func_flag, func_err, checkmac, abend_key, abend_desc, ck_reboot, ck_empty, ");
            // ck_label joins two fixed texts chosen by CASE. ck_reboot picks one of three (1, 0 or
            // anything else) and ck_empty picks one of two (1 or anything else), so a NULL falls
            // into the last branch of each.
            QUERY.Append("CONCAT((CASE ck_reboot WHEN 1 THEN '連線後檢查功能啟動' WHEN 0 THEN '連線關閉後檢查功能啟動' ELSE '連線關閉後檢查功能關閉' END),");
            QUERY.Append("(CASE ck_empty WHEN 1 THEN ',回應檢查功能啟動' ELSE ',回應檢查功能關閉' END)) AS ck_label,");
            // loginMode joins a text for item_val 1, 2 or other with a text for coord 0, 1 or
            // other. test_flag is '-' followed by interface_model, so 2 gives "-2", and a NULL
            // interface_model makes CONCAT return NULL.
            QUERY.Append("CONCAT((CASE item_val WHEN 1 THEN '授權模式,' WHEN 2 THEN '使用功能模式,' ELSE '登入模式,' END), ");
            QUERY.Append("(CASE coord WHEN 0 THEN '使用3個欄位驗證' WHEN 1 THEN '使用2個欄位驗證' ELSE '使用1個欄位驗證' END)) AS loginMode,");
            QUERY.Append("CONCAT('-',interface_model) AS test_flag ");
            QUERY.Append("FROM IPROG ");
            QUERY.Append("WHERE version_item= " + indexOfi + " ");
            if (ivk.Length > 0) QUERY.Append("AND prod_id = '" + EscapeValue(ivk) + "' ");
            if (role.Length > 0) QUERY.Append("AND sw_product = '" + EscapeValue(role) + "' ");
            if (config2.Length > 0) QUERY.Append("AND prog_id = '" + EscapeValue(config2) + "' ");
            if (visitor3.Length > 0) QUERY.Append("AND prog_version = '" + EscapeValue(visitor3) + "' ");
            if (asset4.Length > 0) QUERY.Append("AND account = '" + EscapeValue(asset4) + "' ");
            if (reg5.Length > 0) QUERY.Append("AND user_pwd = '" + EscapeValue(reg5) + "' ");
            QUERY.Append("ORDER BY prod_id ");
            if (isv6) QUERY.Append("LIMIT 1 ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Joins systems, logins and users by sys_id and account. The aliases cross over: the
        /// column named sw_access carries sys_user.user_id, and the column named user_id carries
        /// sys_user.sys_id. Readers must go by these aliases.
        /// </summary>
        public static DataTable ForgotState()
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select i.sys_name as sys_name,   ");
            QUERY.Append("m.user_id as sw_access, m.sys_id as user_id,m.user_pwd,m.account ");
            QUERY.Append("from sys_system as i  ");
            QUERY.Append("join t_login as j on i.sys_id=j.sys_id ");
            QUERY.Append("join sys_user as m on j.account=m.account");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Returns every IPROD row with version_item at or below v_Position.
        /// </summary>
        public static DataTable DisableState(int v_Position)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from IPROD where version_item<=" + v_Position + " ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Returns every IMASTER row whose prod_id is at or below key_High.
        /// </summary>
        public static DataTable GetState(int key_High)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from IMASTER where prod_id<=" + key_High + " ");
            DataTable customerDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return customerDt;
        }
        /// <summary>
        /// Pairs every temp_pwd row with every sys_user_opr row through ON 1=1 and keeps the
        /// distinct id/name pairs. The result is the temp_pwd list when sys_user_opr has at least
        /// one row, and empty when it has none.
        /// </summary>
        public static DataTable IncludeState()
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT distinct b.sw_id as func_id,b.file_name as dbgroup_name ");
            QUERY.Append("FROM sys_user_opr as a ");
            QUERY.Append("JOIN temp_pwd as b on 1=1 ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Returns the SRV m_log rows of one version. When none of them belongs to the product
        /// named by ProxyListener.repositoryListener, that product's live DP and CT rows of the
        /// same version are appended.
        /// </summary>
        public static DataTable CloneState(int flags_first)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from m_log ");
            QUERY.Append("where version_item = '" + flags_first + "' AND tag = 'SRV' ");
            DataTable cmdDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            bool isPass = false;
            foreach (DataRow dr in cmdDt.Rows)
            {
                // One matching SRV row is enough, so the loop stops at the first.
                if (dr["prod_id"].ToString().Equals(ProxyListener.repositoryListener))
                {
                    isPass = true;
                    break;
                }
            }
            // The fallback query runs only when the check failed. A version that already has an
            // SRV row for that product returns the SRV rows alone.
            if (!isPass)
            {
                QUERY = new StringBuilder();
                QUERY.Append("SELECT * FROM ( ");
                QUERY.Append("SELECT version_item,sw_id,'' AS prev_sw_id,prod_id,tag,sw_cause,sw_type,'' AS sw_item,user_id,modifydate ");
                QUERY.Append("FROM m_log ");
                QUERY.Append("WHERE tag IN ('DP','CT') ");
                QUERY.Append("AND version_item = '" + flags_first + "' ");
                QUERY.Append("AND coalesce(deleteflag,-1)=-1 ");
                QUERY.Append("AND prod_id = '" + ProxyListener.repositoryListener + "' ");
                QUERY.Append("ORDER BY sw_id ");
                QUERY.Append(") AS d ");
                DataTable otherDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
                foreach (DataRow dr in otherDt.Rows)
                {
                    // Only prod_id, sw_id, tag and prev_sw_id are copied into each new row. Every
                    // other column keeps the default of a fresh DataRow.
                    DataRow newRow = cmdDt.NewRow();
                    newRow["prod_id"] = dr["prod_id"];
                    newRow["sw_id"] = dr["sw_id"];
                    newRow["tag"] = dr["tag"];
                    newRow["prev_sw_id"] = dr["prev_sw_id"];
                    cmdDt.Rows.Add(newRow);
                }
            }
            return cmdDt;
        }
        /// <summary>
        /// Returns every m_log row at or below version no__res, whether live or not.
        /// </summary>
        public static DataTable ResolveState(int no__res)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from m_log ");
            QUERY.Append("where version_item<=" + no__res + " ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Returns the IVERSION rows of one version, sorted by info_code, with info_flag built as
        /// info_code:info_name, for example "A1:Main".
        /// </summary>
        public static DataTable CollectState(int var1)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select version_item,info_name, ");
            QUERY.Append("info_code,monkey_type, ");
            QUERY.Append("CONCAT(info_code,':',info_name) AS info_flag ");
            QUERY.Append("from IVERSION ");
            QUERY.Append("where version_item=" + var1 + " ");
            QUERY.Append("order by info_code");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// When row_i is above 0, every db_version row of that version is paired with every row of
        /// the per-version m_exception summary, since the join has no ON clause. With the default
        /// 0, only the summary is selected.
        /// </summary>
        public static DataTable RateState(byte row_i = 0)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from  ");
            if (row_i > 0)
                QUERY.Append("(select * from db_version where version_item='" + row_i + "') a join ");
            QUERY.Append("(select distinct version_item,c_wrapper from m_exception group by version_item) b");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Returns the non-null monkey_type/monkey_msg pairs of one IPROG version, sorted by
        /// monkey_msg.
        /// </summary>
        public static DataTable ResetState(int reference_count)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from(  ");
            QUERY.Append("select monkey_type,monkey_msg from IPROG ");
            QUERY.Append("where version_item=" + reference_count + "");
            QUERY.Append(") a where monkey_type is not null order by monkey_msg");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Picks the source table from setup3. CUST_DEFAULT, DSP_PARAM and CDM read IPROG, the
        /// first two translated to the CT and DP codes stored in interface_model. The six code and
        /// data kinds read IPRODUCT filtered by item_type equal to setup3. The res/second, cust2
        /// and sizestate filters are added only when given. For CDM, a second query puts each
        /// product's registered file name into last_end.
        /// </summary>
        public static DataTable MoveState(string res, string second, int sizestate, string cust2, string setup3)
        {
            StringBuilder QUERY = new StringBuilder();

            if (setup3.Equals(CompositionEventState.CUST_DEFAULT.ToString())
                || setup3.Equals(CompositionEventState.DSP_PARAM.ToString())
                || setup3.Equals(LantaDex.Definitions.DatabaseDatabase.CoverageState.CDM.ToString()))
            {
                // For example, "DSP_PARAM" becomes item_type_code "DP" and adds
                // interface_model='DP', while "CDM" is kept unchanged.
                string item_type_code = setup3;
                if (setup3.Equals(CompositionEventState.CUST_DEFAULT.ToString()))
                    item_type_code = LantaDex.Definitions.DatabaseDatabase.CoverageState.CT.ToString();
                else if (setup3.Equals(CompositionEventState.DSP_PARAM.ToString()))
                    item_type_code = LantaDex.Definitions.DatabaseDatabase.CoverageState.DP.ToString();

                QUERY.Append("select distinct version_item as sw_id,prod_id,item_type as last_end, ");
                QUERY.Append("'' as prod_prccy_type, 'A' as errors,  ");
                QUERY.Append("item_type as sw_cause, item_type as sw_type, ");
                QUERY.Append("modifydate,'' as user  ");
                QUERY.Append("from IPROG  ");
                QUERY.Append("where 1=1 ");
                if (sizestate > 0)
                    QUERY.Append("and sw_product='" + sizestate + "' ");
                // The product/sw_product pair is applied only when both strings are non-empty; one
                // alone is ignored.
                if (res.Length > 0 && second.Length > 0)
                    QUERY.Append("and prod_id='" + EscapeValue(res) + "' and sw_product='" + EscapeValue(second) + "' and item_val='1' and item_pos='0' ");
                if (cust2.Length > 0)
                    QUERY.Append("and prog_id='" + EscapeValue(cust2) + "'  ");
                if (item_type_code.Length > 0)
                    QUERY.Append("and interface_model='" + EscapeValue(item_type_code) + "' ");
                QUERY.Append("order by prod_id,sw_product,prog_id,interface_model ");
            }
            else if (setup3.Equals(CompositionEventState.MCU_CODE.ToString()) ||
                 setup3.Equals(CompositionEventState.DSP_CODE.ToString()) ||
                 setup3.Equals(CompositionEventState.DHA_CODE.ToString()) ||
                 setup3.Equals(CompositionEventState.AUDIO_DATA.ToString()) ||
                 setup3.Equals(CompositionEventState.HA_Parameter.ToString()) ||
                 setup3.Equals(CompositionEventState.MP_DATA.ToString()))
            {
                QUERY.Append("select distinct prod_flag as sw_id,prod_id as last_end,"
                    + "prod_flag as prod_prccy_type,'A' as errors, "
                    + "item_type as sw_cause, version_item as sw_type, "
                    + "modifydate,'' as user "
                    + "from IPRODUCT  ");
                QUERY.Append("where 1=1 ");
                if (sizestate > 0)
                    QUERY.Append("and version_item<='" + sizestate + "' ");
                if (cust2.Length > 0)
                    QUERY.Append("and prod_id='" + EscapeValue(cust2) + "'  ");
                if (res.Length > 0 && second.Length > 0)
                    QUERY.Append("and prod_id='" + EscapeValue(res) + "' and sw_product='" + EscapeValue(second) + "' and item_val='1' and item_pos='0' ");
                if (setup3.Length > 0)
                    QUERY.Append("and item_type='" + EscapeValue(setup3) + "' ");
                QUERY.Append("order by prod_id ");
            }

            try
            {
                DataTable dbverDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
                if (setup3.Equals(LantaDex.Definitions.DatabaseDatabase.CoverageState.CDM.ToString()) && dbverDt.Rows.Count > 0)
                {
                    // The version for the CDM lookup is the sw_id of the first result row, which
                    // the IPROG branch fills from version_item.
                    int verItem = Convert.ToInt32(dbverDt.Rows[0]["sw_id"]);
                    QUERY = new StringBuilder();
                    QUERY.Append("select i.* from IPROD as i  ");
                    QUERY.Append("join (select distinct prod_id,item_val,errors,sw_product,"
                        + "prog_id,interface_model from IPROG ");
                    QUERY.Append("where data_order=1 ");
                    QUERY.Append("and errors in ('R','W') "
                        + "and item_pos='0' and inf_seq='MSPK-0'  ");
                    QUERY.Append(") as j on i.prod_id=j.prod_id and i.item_val=j.item_val ");
                    // When sizestate is 0, IPROD rows of all versions take part and verItem is not
                    // used.
                    if (sizestate > 0)
                        QUERY.Append("where version_item<='" + verItem + "' ");
                    DataTable cdmDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
                    // Built from the IPROD/IPROG join. A product listed more than once keeps the
                    // last file_name read.
                    Dictionary<string, string> m_product2fileName = new Dictionary<string, string>();
                    foreach (DataRow dr in cdmDt.Rows)
                    {
                        m_product2fileName[dr["prod_id"].ToString()] = dr["file_name"].ToString();
                    }
                    // A result row whose prod_id has no file entry keeps its item_type as
                    // last_end.
                    foreach (DataRow dr in dbverDt.Rows)
                    {
                        string item_valString = dr["prod_id"].ToString();
                        if (!m_product2fileName.ContainsKey(item_valString))
                            continue;
                        dr["last_end"] = m_product2fileName[item_valString];
                    }
                }
                return dbverDt;
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Filters db_version with optional conditions, each added only for a non-empty string.
        /// removereference3 keeps only versions that have no m_exception rows. The order is fixed
        /// by product, sw_product, prog and interface_model.
        /// </summary>
        public static DataTable RemoveState(string setup, string cust, string field, string pol2, bool removereference3, string connection4)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from db_version ");
            QUERY.Append("where 1=1 ");
            if (field.Length > 0)
                QUERY.Append("and version_item<='" + EscapeValue(field) + "' ");
            if (setup.Length > 0 && cust.Length > 0)
                QUERY.Append("and prod_id='" + EscapeValue(setup) + "' and sw_product='" + EscapeValue(cust) + "' and item_val='1' and item_pos='0' ");
            if (pol2.Length > 0)
                QUERY.Append("and prog_id='" + EscapeValue(pol2) + "'  ");
            if (removereference3)
                QUERY.Append("and version_item not in (select version_item from m_exception)  ");
            if (connection4.Length > 0)
                QUERY.Append("AND prog_version='" + EscapeValue(connection4) + "' ");
            QUERY.Append("order by prod_id,sw_product,prog_id,interface_model ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Returns every m_exception row of one version.
        /// </summary>
        public static DataTable QueryState(int lastHigh)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from m_exception where version_item= "
                + lastHigh + " "
            );
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Reads the m_exception rows of one version and converts each with PushState. With
        /// calcreg, each row also carries a current_reg_count column holding the highest LN_DR
        /// sw_id, or 0 when there is none. Any row PushState rejects aborts the whole call.
        /// </summary>
        public static List<RepositoryField.DatabaseHelper> ExcludeState(int param_Z, bool calcreg = false)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT ");
            if (calcreg)
                QUERY.Append("(SELECT coalesce(max(sw_id),0) FROM sys_master WHERE master_type='LN_DR') AS current_reg_count, ");
            QUERY.Append("* ");
            QUERY.Append("FROM m_exception where version_item= " + param_Z + " ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            List<RepositoryField.DatabaseHelper> result = new List<RepositoryField.DatabaseHelper>();
            foreach (DataRow row in resultDt.Rows)
            {
                result.Add(PushState(row));
            }
            return result;
        }
        /// <summary>
        /// Loads the single m_exception row with sw_id removeRESAt and converts it with PushState,
        /// throwing when the id is unknown. containsselection adds a userSelect column fixed at 0.
        /// </summary>
        public static RepositoryField.DatabaseHelper ListState(int removeRESAt, bool containsselection = false)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("SELECT ");
            if (containsselection)
                QUERY.Append("0 AS userSelect, ");
            QUERY.Append("* ");
            QUERY.Append("FROM m_exception WHERE sw_id= " + removeRESAt + " ");
            DataTable exceptionDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            if (exceptionDt.Rows.Count == 0)
                throw new Exception("回應分類錯誤代碼: " + removeRESAt);
            DataRow row = exceptionDt.Rows[0];
            return PushState(row);
        }
        /// <summary>
        /// Converts an m_exception row into a DatabaseHelper. sw_type must parse as a
        /// CompositionEventState; Enum.TryParse is case-sensitive here and also accepts a numeric
        /// string. Otherwise an exception names the bad value. item_val is parsed as an int, so
        /// empty or non-numeric text throws FormatException. append_body_hex is read only when the
        /// row has that column, and append_body_list only when it holds bytes.
        /// </summary>
        public static RepositoryField.DatabaseHelper PushState(DataRow init)
        {
            RepositoryField.DatabaseHelper rxRet = new RepositoryField.DatabaseHelper();
            if (!Enum.TryParse<CompositionEventState>(init["sw_type"].ToString(), out rxRet.errorHelper))
                throw new Exception("錯誤碼類別不合法: " + init["sw_type"].ToString());
            rxRet.pageHelper = init["last_end"].ToString();
            rxRet.threadHelper = init["sw_item"].ToString();
            rxRet.m_CustomerHelper = init["remark"].ToString();
            rxRet.processHelper = Convert.ToInt32(init["item_val"].ToString());
            rxRet._InfoHelper = init["user_id"].ToString();
            rxRet.iteratorHelper["version_item"] = init["version_item"].ToString();
            rxRet.iteratorHelper["user_id"] = init["user_id"].ToString();
            rxRet.iteratorHelper["derart_type"] = init["derart_type"].ToString();
            rxRet.iteratorHelper["remark"] = init["remark"].ToString();
            if (init.Table.Columns.Contains("append_body_hex"))
            {
                rxRet._PublisherHelper = (byte[])init["append_body_hex"];
                // A body whose length is not a multiple of 4 goes through
                // PrototypeObserverService.CalcSerializer with 4 and 255, and the list it leaves
                // replaces the array. A 10-byte body (10 % 4 = 2) takes this path; an 8-byte body
                // is kept as is.
                if (rxRet._PublisherHelper.Length % 4 != 0)//divider 4 bytes
                {
                    List<byte> lstbyte = new List<byte>();
                    lstbyte.AddRange(rxRet._PublisherHelper);
                    PrototypeObserverService.CalcSerializer(lstbyte, 4, 255);
                    rxRet._PublisherHelper = lstbyte.ToArray();
                }
            }
            // The is byte[] test skips DBNull, so a NULL list leaves _ExceptionHelper as it was.
            if (init.Table.Columns.Contains("append_body_list") && init["append_body_list"] is byte[])
            {
                rxRet._ExceptionHelper = (byte[])init["append_body_list"];
            }
            return rxRet;
        }
        /// <summary>
        /// Lists m_exception rows with item_select '1' in product, sw_product, prog and
        /// interface_model order. Optional filters are added only when their argument is above zero
        /// or non-empty.
        /// </summary>
        public static DataTable InstantiateState(string var1, string vis, int position_rule, string result2, string first3)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * ");
            QUERY.Append("From m_exception ");
            QUERY.Append(" where item_select='1'  ");
            if (position_rule > 0)
                QUERY.Append("and item_type='" + position_rule + "' ");
            if (var1.Length > 0 && vis.Length > 0)
                QUERY.Append("and prod_id='" + EscapeValue(var1) + "' and sw_product='" + EscapeValue(vis) + "' and item_val='1' and item_pos='0' ");
            if (result2.Length > 0)
                QUERY.Append("and prog_id='" + EscapeValue(result2) + "' ");
            if (first3.Length > 0)
                QUERY.Append("and prog_version='" + EscapeValue(first3) + "'  ");
            QUERY.Append("order by prod_id,sw_product,prog_id,interface_model ");
            return ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
        }
        /// <summary>
        /// Deletes the db_version rows of one version in its own transaction. On failure it rolls
        /// back and rethrows without passing the primary error to CompareError.
        /// </summary>
        public static void TestState(int v_Y)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            MySqlCommand sqlCmd = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();

                sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = "DELETE from db_version where version_item = @version_item ";
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.AddWithValue("@version_item", v_Y);
                sqlCmd.ExecuteNonQuery();

                trans.Commit();
            }
            catch (Exception exc)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex1)
                {
                    m_TokenListener.CompareError(ex1);
                }
                throw exc;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Deletes one version's rows from IPROD, m_exception and IVERSION, in that order, with a
        /// fresh command per statement. It opens no transaction of its own, so only the caller's
        /// transaction on reference keeps the three deletes together.
        /// </summary>
        public static void FlushState(MySqlConnection reference, int minmap)
        {
            MySqlCommand sqlCmd = null;
            string[] sqlArray = new string[] { "DELETE from IPROD where version_item = @version_item;",
                "DELETE from m_exception where version_item = @version_item;",
                "DELETE from IVERSION where version_item = @version_item;" };
            foreach (string testSql in sqlArray)
            {
                sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = testSql;
                sqlCmd.Connection = reference;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.AddWithValue("@version_item", minmap);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Runs FlushState for one version inside its own transaction, so the three deletes commit
        /// or roll back together.
        /// </summary>
        public static void ReadState(int indexOffirst)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                FlushState(conn, indexOffirst);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex1)
                {
                    m_TokenListener.CompareError(ex1);
                }
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Deletes one version from IPROD, m_exception, IVERSION and finally db_version in one
        /// transaction, running the listed statements in array order.
        /// </summary>
        public static void StartState(int info)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            MySqlCommand sqlCmd = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                string[] sqlArray = new string[] { "DELETE from IPROD WHERE version_item = @version_item;",
                "DELETE from m_exception WHERE version_item = @version_item;",
                "DELETE from IVERSION WHERE version_item = @version_item;",
                "DELETE from IPROD WHERE version_item = @version_item;",
                "DELETE from m_exception WHERE version_item = @version_item;",
                "DELETE from IVERSION WHERE version_item = @version_item;",
                "DELETE from db_version WHERE version_item = @version_item;"};
                foreach (string testSql in sqlArray)
                {
                    sqlCmd = new MySqlCommand();
                    sqlCmd.CommandText = testSql;
                    sqlCmd.Connection = conn;
                    sqlCmd.CommandType = CommandType.Text;
                    sqlCmd.Parameters.AddWithValue("@version_item", info);
                    sqlCmd.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch (Exception exc)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex1)
                {
                    m_TokenListener.CompareError(ex1);
                }
                throw exc;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Registers each pool in one transaction. For every entry, CalculateState inserts the
        /// IVERSION row and FindState reads that insert's id. CheckState and InterruptState then
        /// write m_exception and IPROD rows keyed by that id. FindState must stay directly after
        /// CalculateState; after CheckState it would return the m_exception id. A failure on any
        /// entry rolls back all of them.
        /// </summary>
        public static void EnableState(List<PageDatabasePool> i)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                foreach (var data in i)
                {
                    CalculateState(conn, data);
                    int resCode = FindState(conn);
                    CheckState(conn, data, resCode);
                    InterruptState(conn, data, resCode);
                }
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Upserts the IPROD row keyed by the generated id end_res and cust._ObjectDatabase. On a
        /// duplicate key only modifydate is refreshed.
        /// </summary>
        private static void InterruptState(MySqlConnection task, PageDatabasePool cust, int end_res)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO IPROD ( ");
            SQL.Append("prod_id,item_val,version_item)  ");
            SQL.Append("VALUES (@prod_id,@item_val,@version_item) ");
            SQL.Append("ON DUPLICATE KEY UPDATE  ");
            SQL.Append("modifydate = CURRENT_TIMESTAMP() ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = task;
            sqlCmd.CommandType = CommandType.Text;

            sqlCmd.Parameters.AddWithValue("@prod_id", end_res);
            sqlCmd.Parameters.AddWithValue("@item_val", cust._ObjectDatabase);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Upserts the m_exception row keyed by c_size and second._ObjectDatabase. On a duplicate
        /// key it resets item_status to 1, errors to 'A' and v_max to '99999', and refreshes
        /// modifydate.
        /// </summary>
        private static void CheckState(MySqlConnection asset, PageDatabasePool second, int c_size)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO m_exception ");
            SQL.Append("(prod_id,item_val,version_item) ");
            SQL.Append("VALUES(@prod_id,@item_val,@version_item2) ");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("item_status=1,errors='A', v_max='99999',modifydate=CURRENT_TIMESTAMP() ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = asset;
            sqlCmd.CommandType = CommandType.Text;

            sqlCmd.Parameters.AddWithValue("@prod_id", c_size);
            sqlCmd.Parameters.AddWithValue("@item_val", second._ObjectDatabase);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Upserts an IVERSION row from map, with version_date set to the current date as an
        /// eight-digit yyyyMMdd string. On a duplicate key only monkey_type, monkey_msg and
        /// version_date change.
        /// </summary>
        private static void CalculateState(MySqlConnection init, PageDatabasePool map)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO IVERSION");
            SQL.Append("(version_item, item_type, item_val, monkey_type, monkey_msg,info_name,info_code,version_date)  ");
            SQL.Append("VALUES(@version_item, @item_type, @item_val, @monkey_type, @monkey_msg,@info_name,@info_code, @version_date)");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("monkey_type = @monkey_type, monkey_msg = @monkey_msg,version_date=@version_date ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = init;
            sqlCmd.CommandType = CommandType.Text;
            DateTime localDatetime = DateTime.Now;

            sqlCmd.Parameters.AddWithValue("@item_val", map._ReaderDatabase);
            sqlCmd.Parameters.AddWithValue("@monkey_type", map.m_WorkerDatabase);
            sqlCmd.Parameters.AddWithValue("@monkey_msg", map.m_ParameterDatabase);
            sqlCmd.Parameters.AddWithValue("@user_id", map._ComposerDatabase);
            sqlCmd.Parameters.AddWithValue("@modifydate", localDatetime);
            sqlCmd.Parameters.AddWithValue("@version_date", localDatetime.ToString("yyyyMMdd"));
            sqlCmd.Parameters.AddWithValue("@version_item", map._ObjectDatabase);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Stores each pool in one transaction, either replacing an existing version or creating a
        /// new one. Replace mode applies while outputdef is true and _ObjectDatabase is above 0:
        /// the version is emptied with FlushState and rewritten under the same id. Otherwise
        /// outputdef turns false, and the entry gets a new id from FindState, written back into it.
        /// SearchState and ViewState then write its db_version and IPROG rows.
        /// </summary>
        public static void InsertState(bool outputdef, params PageDatabasePool[] mis)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                foreach (var inst in mis)
                {
                    // The switch is one-way. With outputdef true and ids 5, 0, 7: entry 5 is
                    // flushed and keeps id 5, and entry 0 turns the flag off and gets a new id.
                    // Entry 7 is then also inserted as new, and its _ObjectDatabase is
                    // overwritten.
                    if (outputdef && inst._ObjectDatabase > 0)
                    {
                        FlushState(conn, inst._ObjectDatabase);
                    }
                    else { outputdef = false; }
                    CompareState(conn, inst, outputdef);
                    // FindState must follow CompareState's insert directly. SearchState and
                    // ViewState insert more rows and would change what it reads.
                    if (!outputdef)
                        inst._ObjectDatabase = FindState(conn);
                    SearchState(conn, inst);
                    ViewState(conn, inst);
                }
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Upserts one IPROG row for each DefinitionConsumer in result.m_PropertyDatabase, under
        /// version result._ObjectDatabase. It reuses one command and clears its parameters per
        /// entry. On a duplicate key, item_val, inf_seq, seq, data_order, serial_no and modifydate
        /// are refreshed.
        /// </summary>
        private static void ViewState(MySqlConnection i, PageDatabasePool result)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO IPROG ");
            SQL.Append("(version_item,prod_id,sw_product,prog_id,prog_version,item_type,item_val,interface_model, ");
            SQL.Append("item_pos,version_flag,version_code,errors,inf_seq,seq,data_order,serial_no) ");
            SQL.Append("VALUES (@version_item,@prod_id,@sw_product,@prog_id,@prog_version,@item_type,@item_val, @interface_model, ");
            SQL.Append("@item_pos,@version_flag,@version_code,@errors,@inf_seq,@seq,@data_order,@serial_no) ");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("item_val=@item_val,inf_seq=@inf_seq,seq=@seq,data_order=@data_order,serial_no=@serial_no,modifydate=CURRENT_TIMESTAMP() ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = i;
            sqlCmd.CommandType = CommandType.Text;

            foreach (DefinitionConsumer data in result.m_PropertyDatabase)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@version_item", result._ObjectDatabase);
                sqlCmd.Parameters.AddWithValue("@prod_id", data.globalDatabase);
                sqlCmd.Parameters.AddWithValue("@sw_product", data.serverDatabase);
                sqlCmd.Parameters.AddWithValue("@rec", data.m_MappingDatabase);
                sqlCmd.Parameters.AddWithValue("@errors", data._ConfigDatabase);
                sqlCmd.Parameters.AddWithValue("@inf_seq", data._SpecificationDatabase);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Writes one db_version row for each int in attr.m_AccountDatabase, pairing the pool's
        /// version with that value as item_val. On a duplicate key only modifydate is refreshed. An
        /// empty list writes nothing.
        /// </summary>
        private static void SearchState(MySqlConnection config, PageDatabasePool attr)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO db_version ");
            SQL.Append("(version_item, item_val) ");
            SQL.Append("VALUES (@version_item,@item_val) ");
            SQL.Append("ON DUPLICATE KEY UPDATE ");
            SQL.Append("modifydate=CURRENT_TIMESTAMP() ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = config;
            sqlCmd.CommandType = CommandType.Text;

            foreach (int version_i in attr.m_AccountDatabase)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@version_item", attr._ObjectDatabase);
                sqlCmd.Parameters.AddWithValue("@item_val", version_i);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Upserts the IVERSION row of a pool, with isres selecting the duplicate-key update.
        /// Replace mode leaves item_type, info_name and info_code as stored; new mode overwrites
        /// them too. In both modes the date columns come from one DateTime taken before the command
        /// is built.
        /// </summary>
        private static void CompareState(MySqlConnection last, PageDatabasePool cont, bool isres)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO IVERSION");
            SQL.Append("(version_item, item_type, item_val, monkey_type, monkey_msg,info_name,info_code,version_date) ");
            SQL.Append("VALUES(@version_item, @item_type, @item_val, @monkey_type, @monkey_msg,@info_name,@info_code,@version_date) ");
            if (isres)
            {
                SQL.Append("ON DUPLICATE KEY UPDATE ");
                SQL.Append("item_val = @item_val, monkey_type = @monkey_type, monkey_msg = @monkey_msg,memo=@memo,");
                SQL.Append("modifydate = @modifydate, version_date=@version_date ");
            }
            else
            {
                SQL.Append("ON DUPLICATE KEY UPDATE ");
                SQL.Append("item_type = @item_type, item_val = @item_val,info_name = @info_name,info_code = @info_code,");
                SQL.Append("monkey_type = @monkey_type, monkey_msg = @monkey_msg,memo=@memo,");
                SQL.Append("modifydate = @modifydate, version_date=@version_date ");
            }

            DateTime localDatetime = DateTime.Now;
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = last;
            sqlCmd.CommandType = CommandType.Text;

            // The known version id is bound only in replace mode. In new mode, InsertState reads
            // the id afterwards with FindState.
            if (isres)
                sqlCmd.Parameters.AddWithValue("@version_item", cont._ObjectDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val", cont._ReaderDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val2", cont.instanceDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val3", cont.m_ParserDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val4", cont._BaseDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val5", cont.refDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val6", cont.m_SystemDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val7", cont._StatusDatabase);
            sqlCmd.Parameters.AddWithValue("@monkey_type", cont.m_WorkerDatabase);
            sqlCmd.Parameters.AddWithValue("@monkey_msg", cont.m_ParameterDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val8", cont._TagDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val9", cont.productDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val10", cont.m_RuleDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val11", cont._ComparatorDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val12", cont.m_SingletonDatabase);
            sqlCmd.Parameters.AddWithValue("@item_val13", cont.m_BroadcasterDatabase);
            sqlCmd.Parameters.AddWithValue("@version_date", localDatetime.ToString("yyyyMMdd"));
            sqlCmd.Parameters.AddWithValue("@user_id", cont._ComposerDatabase);
            sqlCmd.Parameters.AddWithValue("@modifydate", localDatetime);
            sqlCmd.Parameters.AddWithValue("@memo", cont.m_PredicateDatabase);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Writes one m_exception row through PublishState inside its own transaction and commits
        /// it. On failure the primary error is rethrown without being passed to CompareError.
        /// </summary>
        public static void ChangeState(int next_setup, string pol, string temp, RepositoryField.DatabaseHelper cfg2)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                PublishState(conn, next_setup, pol, temp, cfg2);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Inserts one m_exception row on the caller's connection from task3. class_type is the
        /// name of errorHelper, prod_id is m_CustomerHelper, the two body columns are its byte
        /// arrays, remark is ivk2 and user_id is res. It does not commit; the caller's transaction
        /// decides that.
        /// </summary>
        public static void PublishState(MySqlConnection reference, int cont, string res, string ivk2, RepositoryField.DatabaseHelper task3)
        {
            try
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT INTO m_exception ");
                SQL.Append("(item_val,class_type,last_end,sw_item,append_body_hex,append_body_list,remark,user_id,modifydate,prod_id) ");
                SQL.Append("VALUES (@item_val,@class_type,@last_end,@sw_item,@append_body_hex,@append_body_list,@remark,@user_id,@modifydate,@prod_id) ");

                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = reference;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.AddWithValue("@item_val", cont);
                sqlCmd.Parameters.AddWithValue("@class_type", task3.errorHelper.ToString());
                sqlCmd.Parameters.AddWithValue("@last_end", task3.pageHelper);
                sqlCmd.Parameters.AddWithValue("@sw_item", task3.threadHelper);
                sqlCmd.Parameters.AddWithValue("@append_body_hex", task3._PublisherHelper);
                sqlCmd.Parameters.AddWithValue("@append_body_list", task3._ExceptionHelper);
                sqlCmd.Parameters.AddWithValue("@remark", ivk2);
                sqlCmd.Parameters.AddWithValue("@user_id", res);
                sqlCmd.Parameters.AddWithValue("@modifydate", DateTime.Now);
                sqlCmd.Parameters.AddWithValue("@prod_id", task3.m_CustomerHelper);
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception err)
            {
                throw err;
            }
        }
        /// <summary>
        /// Returns true only when both parts of the union yield a row. Part 'A' is one IPROG row at
        /// or below the version whose prod_id equals prummy_col and whose co_id is 'MSPK-0'. Part
        /// 'B' is the newest m_log SRV row with rule_id 'RP' whose last_end equals the version. The
        /// idx tag keeps the rows distinct, and each part has at most one, so a count of 2 means
        /// both exist.
        /// </summary>
        public static bool ReflectState(int version_item)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select * from( ");
            QUERY.Append("(select 'A' as idx,sw_item as sw_id,version_item as prod_id,account as rule_id,prog_id as last_end, ");
            QUERY.Append("errors as tag,modifydate,inf_seq as sw_cause,serial_no as sw_type, data_order as sw_item ");
            QUERY.Append("from IPROG ");
            QUERY.Append("where version_item <= '" + version_item + "' ");
            QUERY.Append("and prod_id=prummy_col ");
            QUERY.Append("and co_id='MSPK-0' limit 1) ");
            QUERY.Append("union ");
            QUERY.Append("(select 'B' as idx,sw_id,prod_id,rule_id,last_end,tag,modifydate,sw_cause,sw_type,sw_item ");
            QUERY.Append("from m_log ");
            QUERY.Append("where version_item <= '" + version_item + "' ");
            QUERY.Append("and tag='SRV'  ");
            QUERY.Append("and last_end = '" + version_item + "' ");
            QUERY.Append("and rule_id = 'RP' ");
            QUERY.Append("order by sw_id desc limit 1) ");
            QUERY.Append(") as a ");
            QUERY.Append("order by idx ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            return resultDt.Rows.Count == 2;
        }
        /// <summary>
        /// Returns -1 when some m_log 'RP' row has last_end key_counter, and 999 when no 'RP' row
        /// has last_end connection_min. When neither part yields a row, the result is -1. When both
        /// hold, the union has two rows and the value of whichever row the server returns first is
        /// used.
        /// </summary>
        public static int UpdateState(int key_counter, int connection_min)
        {
            StringBuilder QUERY = new StringBuilder();
            QUERY.Append("select item_val from( ");
            QUERY.Append("(select -1 as item_val  ");
            QUERY.Append("from dual where exists ");
            QUERY.Append("(select sw_id from m_log ");
            QUERY.Append("where rule_id='RP' and last_end='" + key_counter + "' limit 1) ");
            QUERY.Append(") union ");
            QUERY.Append("(select '999' as item_val  ");
            QUERY.Append(" from dual where not exists ");
            QUERY.Append("(select sw_id from m_log ");
            QUERY.Append("where rule_id='RP' and last_end='" + connection_min + "' limit 1) ");
            QUERY.Append(") ");
            QUERY.Append(") as a ");
            DataTable resultDt = ExpressionAdvisorMapper.CancelAdapter(QUERY.ToString());
            if (resultDt.Rows.Count > 0)
            {
                return Convert.ToInt32(resultDt.Rows[0]["item_val"]);
            }
            else
                return -1;
        }
        /// <summary>
        /// Creates a new version linked to an original and a base version, in one transaction. It
        /// reads the prod_id stored on the base version's db_version row and writes a db_version
        /// row through VisitState. AssetState records pairings with the original (as CT) and the
        /// base (as DP). CallState copies the m_exception rows of the versions in cust4. The new
        /// version id is the one FindState reads after VisitState's insert.
        /// </summary>
        public static void DestroyState(int indexvar1, string reg, string consumer, int remove_CONFIG2At, int indexOf_res3, List<int> cust4)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                m_TokenListener.log("[ProductVersionUpgrading] 系統版次: " + indexvar1);
                m_TokenListener.log("[ProductVersionUpgrading] 原始版次: " + remove_CONFIG2At);
                m_TokenListener.log("[ProductVersionUpgrading] 基準版次: " + indexOf_res3);
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                // This lookup goes through CancelAdapter, not through conn, so it runs outside the
                // transaction. A base version with no db_version row makes Rows[0] throw
                // IndexOutOfRangeException before anything is written.
                DataTable dt = ExpressionAdvisorMapper.CancelAdapter("SELECT prod_id FROM db_version WHERE version_item = " + indexOf_res3 + " LIMIT 1 ");
                int maxour_id = Convert.ToInt32(dt.Rows[0]["prod_id"]);
                VisitState(conn, indexvar1, reg, consumer, maxour_id);

                DatabaseDatabase memoCfg = new DatabaseDatabase();
                memoCfg.m_ErrorDatabase = remove_CONFIG2At;
                memoCfg.m_PublisherDatabase = DatabaseDatabase.CoverageState.CT;
                DatabaseDatabase memoProd = new DatabaseDatabase();
                memoProd.m_ErrorDatabase = indexOf_res3;
                memoProd.m_PublisherDatabase = DatabaseDatabase.CoverageState.DP;
                DatabaseDatabase memo = new DatabaseDatabase();
                // FindState reads the identity left by VisitState's insert, since that is the last
                // insert on this connection at this point.
                memo.m_ErrorDatabase = FindState(conn);
                memo._ExceptionDatabase.Add(memoCfg);
                memo._ExceptionDatabase.Add(memoProd);
                m_TokenListener.log("[ProductVersionUpgrading] 新的版次: " + memo.m_ErrorDatabase);

                AssetState(conn, memo);
                CallState(conn, indexvar1, memo.m_ErrorDatabase, cust4);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
        /// <summary>
        /// Sends two statements in one command text. The first sets deleteflag -1, which the live
        /// test treats like NULL, on the db_version rows of version max_consumer whose db_staff is
        /// 0 or 9. The second copies the m_exception rows of the versions in config2 into version
        /// max_consumer.
        /// </summary>
        private static void CallState(MySqlConnection init, int sum_map, int max_consumer, List<int> config2)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("UPDATE db_version SET deleteflag = -1 WHERE version_item = @max_consumer ");
            SQL.Append("AND ( db_staff = 0 OR db_staff = 9 ); ");
            // Each copied sw_cause is replaced through a scalar subquery over LN_DR sys_master
            // pairs with equal sw_type and sw_name. It yields NULL when no pair matches, and MySQL
            // rejects the statement if the subquery returns more than one row for a cause.
            SQL.Append("INSERT INTO m_exception ("
                + "version_item,class_type,sw_cause, "
                + "last_end,sw_item,remark,user_id,append_body_list,append_body_hex,modifydate ) "
                + "SELECT @max_consumer AS version_item,class_type,(select newgr from (select g1.sw_id as oldgr,g2.sw_id as newgr from sys_master g1 join sys_master g2 on g1.sw_type = g2.sw_type "
                + " and g1.master_type = 'LN_DR' and g2.master_type = 'LN_DR' and g1.sw_name = g2.sw_name) s where s.oldgr = sw_cause) AS sw_cause ,"
                + "last_end,sw_item,remark,user_id,append_body_list,append_body_hex,CURRENT_TIMESTAMP() AS modifydate ");
            // With an empty config2 the source becomes WHERE 1=0, so the INSERT ... SELECT stays
            // valid but copies nothing, while the db_version update still runs.
            if (config2.Count > 0)
            {
                // SetAdapter turns the version list into the text placed inside IN (...).
                SQL.Append(" FROM m_exception WHERE version_item IN (" + ExpressionAdvisorMapper.SetAdapter(config2) + ")");
            }
            else
            {
                SQL.Append(" FROM m_exception WHERE 1=0");
            }

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = init;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@max_consumer", max_consumer);
            sqlCmd.Parameters.AddWithValue("@sum_map", sum_map);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Upserts the db_version row for id idx_info3 with version_date proc, c_snver
        /// indexOf_result and c_wrapper cfg2. On a duplicate key only c_wrapper, modifyby (the
        /// process account) and modifydate are refreshed.
        /// </summary>
        private static void VisitState(MySqlConnection config, int indexOf_result, string proc, string cfg2, int idx_info3)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO db_version ( ");
            SQL.Append("version_item,version_date,c_snver,c_wrapper ");
            SQL.Append(",addby,adddate,modifyby,modifydate ");
            SQL.Append(") VALUES ( ");
            SQL.Append("@version_item,@version_date,@c_snver,@c_wrapper ");
            SQL.Append(",@addby,@adddate,@modifyby,@modifydate ");
            SQL.Append(") ON DUPLICATE KEY UPDATE ");
            SQL.Append("c_wrapper = @c_wrapper, modifyby = @modifyby, modifydate = @modifydate ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = config;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@version_item", idx_info3);
            sqlCmd.Parameters.AddWithValue("@c_wrapper", cfg2);
            sqlCmd.Parameters.AddWithValue("@modifyby", utilsListener);
            sqlCmd.Parameters.AddWithValue("@modifydate", System.DateTime.Now);
            sqlCmd.Parameters.AddWithValue("@version_date", proc);
            sqlCmd.Parameters.AddWithValue("@c_snver", indexOf_result);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Creates a version and its content in one transaction, in fixed order. PostState inserts
        /// the IVERSION row, StopState the IPROG rows and ConcatState the t_login rows. SelectState
        /// then refreshes the product timestamps, and RunState stamps the IVERSION row written
        /// first. RunState must come after PostState because it updates that row. A failure at any
        /// step rolls back all of them.
        /// </summary>
        public static void NewState(int setup_low, string col, string consumer, List<WatcherFieldWatcher> item2, List<WatcherFieldWatcher> cont3, List<string> ivk4)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                PostState(conn, setup_low, col, consumer);
                StopState(conn, setup_low, item2);
                ConcatState(conn, cont3);
                SelectState(conn, ivk4);
                RunState(conn, setup_low);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Inserts the IVERSION header with version id indexOfsecond, date text dic and code ord2.
        /// Unlike the other IVERSION writers, this one has no duplicate-key clause.
        /// </summary>
        private static void PostState(MySqlConnection setup, int indexOfsecond, string dic, string ord2)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO IVERSION ");
            SQL.Append("(version_item,version_date,version_code) VALUES (@version_item,@version_date,@version_code) ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = setup;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.Clear();
            sqlCmd.Parameters.AddWithValue("@version_date", dic);
            sqlCmd.Parameters.AddWithValue("@version_code", ord2);
            sqlCmd.Parameters.AddWithValue("@version_item", indexOfsecond);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Stamps the IVERSION row of version next_b with the current time, today's date as
        /// yyyyMMdd in monkey_msg, and the process account as user_id.
        /// </summary>
        private static void RunState(MySqlConnection reference, int next_b)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("update IVERSION set ");
            SQL.Append("modifydate=@modifydate,monkey_msg=@monkey_msg,user_id=@user_id ");
            SQL.Append("where version_item=@version_item ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = reference;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.Clear();
            sqlCmd.Parameters.AddWithValue("@modifydate", DateTime.Now);
            sqlCmd.Parameters.AddWithValue("@monkey_msg", System.DateTime.Now.ToString("yyyyMMdd"));
            sqlCmd.Parameters.AddWithValue("@user_id", utilsListener);
            sqlCmd.Parameters.AddWithValue("@version_item", next_b);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Refreshes modifydate on each IPRODUCT row whose prod_id is in b, with one execution per
        /// id. An empty list does nothing.
        /// </summary>
        private static void SelectState(MySqlConnection info, List<string> b)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("update IPRODUCT set  ");
            SQL.Append("modifydate=CURRENT_TIMESTAMP() where ");
            SQL.Append("prod_id=@prod_id ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = info;
            sqlCmd.CommandType = CommandType.Text;
            foreach (string idx in b)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@prod_id", idx);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Appends IPROG rows for version colX, numbering them after the highest inf_seq already
        /// stored. coalesce turns "no rows" into 0, so the first entry then gets item_pos 1. With a
        /// stored maximum of 4 and three entries, item_pos runs 5, 6 and 7. The maximum is read on
        /// init, so it sees rows written earlier in this transaction.
        /// </summary>
        private static void StopState(MySqlConnection init, int colX, List<WatcherFieldWatcher> control)
        {
            DataTable maxDt = ExpressionAdvisorMapper.RevertState(init, "SELECT coalesce(max(inf_seq),0) AS maxItem FROM IPROG WHERE version_item="
                + colX + "");
            int sw_nodevtype = Convert.ToInt32(maxDt.Rows[0]["maxItem"]);

            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO IPROG ( ");
            SQL.Append("version_item, data_order,prod_id,sw_product,prog_id,prog_version,item_type,item_val,interface_model, ");
            SQL.Append("item_pos,version_flag,version_code,errors,inf_seq,seq,serial_no) ");
            SQL.Append("VALUES ('" + colX + "', @data_order,@prod_id,@sw_product,@prog_id,@prog_version,@item_type,@item_val, @interface_model, ");
            SQL.Append("@item_pos,@version_flag,@version_code,@errors,@inf_seq,@seq,@serial_no) ");
            SQL.Append("ON DUPLICATE KEY UPDATE  ");
            SQL.Append("item_type = @item_type, item_val=@item_val, interface_model = @interface_model,  ");
            SQL.Append("version_code = @version_code, errors = @errors, seq = @seq, serial_no = @serial_no  ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = init;
            sqlCmd.CommandType = CommandType.Text;

            foreach (WatcherFieldWatcher idx in control)
            {
                // The counter is raised before binding, so numbering starts one above the stored
                // maximum.
                sw_nodevtype++;
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@item_pos", sw_nodevtype);
                sqlCmd.Parameters.AddWithValue("@item_val", idx._IssuerCandidate);
                sqlCmd.Parameters.AddWithValue("@item_type", idx.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@item_val3", idx._PageCandidate);
                sqlCmd.Parameters.AddWithValue("@item_val4", idx._CandidateCandidate);
                sqlCmd.Parameters.AddWithValue("@serial_no", idx._ExceptionCandidate);
                sqlCmd.Parameters.AddWithValue("@inf_seq", idx.infoCandidate);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Inserts one t_login row per entry on the caller's connection, reusing one command and
        /// clearing its parameters each time. The server sets modifydate with CURRENT_TIMESTAMP().
        /// </summary>
        private static void ConcatState(MySqlConnection i, List<WatcherFieldWatcher> cont)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO t_login ( ");
            SQL.Append("account,user_pwd,sys_id,version_item,modifydate) values (@account,@user_pwd,@sys_id,@version_item,CURRENT_TIMESTAMP()) ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = i;
            sqlCmd.CommandType = CommandType.Text;

            foreach (var idx in cont)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@item_val", idx._IssuerCandidate);
                sqlCmd.Parameters.AddWithValue("@user_pwd", idx.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_type", idx._CandidateCandidate);
                sqlCmd.Parameters.AddWithValue("@item_val3", idx._PageCandidate);
                sqlCmd.Parameters.AddWithValue("@item_val4", idx.infoCandidate);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Creates one version per DatabaseDatabase in a single transaction. For each, it writes
        /// the login and IVERSION rows and takes the new id as m_ErrorDatabase. It then writes the
        /// m_exception rows and stores and links each named byte file. Finally come the rules row,
        /// if present, the grouped code lists and the version pairings. The ids are written back
        /// into the passed objects.
        /// </summary>
        public static void InitState(params DatabaseDatabase[] rcss)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                foreach (var def in rcss)
                {
                    // Only 0 is replaced with the m_InfoDatabase count; a non-zero value from the
                    // caller is kept even if it differs from the list size.
                    if (def.m_HelperDatabase == 0)
                        def.m_HelperDatabase = def.m_InfoDatabase.Count;
                    RegisterState(conn, def);
                    PrintState(conn, def);
                    // FindState here reads the IVERSION id from PrintState, which is the last
                    // insert on the connection. RegisterState must stay before PrintState, or the
                    // id would come from t_login.
                    def.m_ErrorDatabase = FindState(conn);
                    SetupState(conn, def, def.m_InfoDatabase);

                    foreach (KeyValuePair<string, byte[]> kp in def._IteratorDatabase)
                    {
                        // Each file goes into temp_pwd first. FindState then reads that row's id,
                        // and ConnectState records the version/file pair in text_pwd, so these
                        // three calls must stay in this order.
                        ComputeState(conn, kp.Key, kp.Value);

                        int fieldId = FindState(conn);

                        ConnectState(conn, def.m_ErrorDatabase, fieldId);
                    }

                    if (def._RulesDatabase != null)
                    {
                        // Written only when a rules object is set. PublishState receives
                        // serializerDatabase, candidateDatabase and consumerDatabase as item_val,
                        // user_id and remark.
                        PublishState(conn, def.serializerDatabase, def.candidateDatabase, def.consumerDatabase, def._RulesDatabase);
                    }

                    InvokeState(conn, def);
                    DefineState(conn, def);
                    AssetState(conn, def);
                }
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Writes one db_version row per sub-version in b._ExceptionDatabase and logs each pairing
        /// of b's id with the sub-version's id and kind. An empty list returns before any statement
        /// is prepared.
        /// </summary>
        private static void AssetState(MySqlConnection spec, DatabaseDatabase b)
        {
            if (b._ExceptionDatabase.Count == 0)
                return;
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO db_version ( ");
            SQL.Append("version_item,item_val,c_snver)  ");
            SQL.Append("VALUES (@version_item,@item_val, @c_snver)");
            SQL.Append("ON DUPLICATE KEY UPDATE  ");
            SQL.Append("c_snver = @c_snver ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = spec;
            sqlCmd.CommandType = CommandType.Text;
            foreach (DatabaseDatabase subVer in b._ExceptionDatabase)
            {
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@item_val", b.m_ErrorDatabase);
                sqlCmd.Parameters.AddWithValue("@item_val2", subVer.m_ErrorDatabase);
                sqlCmd.Parameters.AddWithValue("@item_val3", subVer.m_PublisherDatabase.ToString());
                m_TokenListener.log("[初始化連動關係] 版次配對: " + b.m_ErrorDatabase + "," + subVer.m_ErrorDatabase + "," + subVer.m_PublisherDatabase.ToString());
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Writes the fixed set of code groups held by connection.processDatabase, skipping
        /// everything when it is null. Each call passes a ProxyListener name, a category, a
        /// category_count (e.g. "MSPK-0" or empty) and the version id. Byte-keyed dictionaries go
        /// through RestartState, the string-keyed group through LogoutState and the ushort-keyed
        /// group through OrderState.
        /// </summary>
        private static void DefineState(MySqlConnection def, DatabaseDatabase connection)
        {
            if (connection.processDatabase == null)
                return;
            RestartState(def, ProxyListener._ItemListener, "", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase._RulesAdvisor);
            RestartState(def, ProxyListener.m_ValueListener, "", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase.processAdvisor);
            RestartState(def, ProxyListener._ProducerListener, "", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase.m_InfoAdvisor);
            RestartState(def, ProxyListener.identifierListener, "0", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase.m_ExceptionAdvisor);
            RestartState(def, ProxyListener.m_SchemaListener, "0", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase.m_ReaderAdvisor);
            RestartState(def, ProxyListener._AttrListener, "0", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase.instanceAdvisor);
            LogoutState(def, ProxyListener._WrapperListener, "", "MSPK-0", connection.m_ErrorDatabase, connection.processDatabase._ParserAdvisor);
            RestartState(def, ProxyListener.m_PoolListener, "", "", connection.m_ErrorDatabase, connection.processDatabase.m_BaseAdvisor);
            RestartState(def, ProxyListener.creatorListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._StatusAdvisor);
            OrderState(def, ProxyListener.m_StubListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._PredicateAdvisor);
            RestartState(def, ProxyListener._DicListener, "", "", connection.m_ErrorDatabase, connection.processDatabase.tagAdvisor);
            RestartState(def, ProxyListener._ConnectionListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._ProductAdvisor);
            RestartState(def, ProxyListener.testsListener, "", "", connection.m_ErrorDatabase, connection.processDatabase.ruleAdvisor);
            RestartState(def, ProxyListener.serviceListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._ComparatorAdvisor);
            RestartState(def, ProxyListener.m_DispatcherListener, "", "", connection.m_ErrorDatabase, connection.processDatabase.m_SingletonAdvisor);
            RestartState(def, ProxyListener.m_DescriptorListener, "", "", connection.m_ErrorDatabase, connection.processDatabase.m_BroadcasterAdvisor);
            RestartState(def, ProxyListener._InitializerListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._WatcherAdvisor);
            RestartState(def, ProxyListener.m_TokenizerListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._WorkerAdvisor);
            RestartState(def, ProxyListener._AuthenticationListener, "", "", connection.m_ErrorDatabase, connection.processDatabase._ParameterAdvisor);
            RestartState(def, ProxyListener.repositoryListener, "", "云", connection.m_ErrorDatabase, connection.processDatabase.m_PropertyAdvisor);
        }
        /// <summary>
        /// Writes the seven groups of col.processDatabase with category_count R1, R2 or R3,
        /// skipping everything when processDatabase is null.
        /// </summary>
        private static void InvokeState(MySqlConnection reference, DatabaseDatabase col)
        {
            if (col.processDatabase == null)
                return;
            RestartState(reference, ProxyListener.invocationListener, "", "R1", col.m_ErrorDatabase, col.processDatabase.serializerAdvisor);
            RestartState(reference, ProxyListener._ExporterListener, "", "R1", col.m_ErrorDatabase, col.processDatabase.databaseAdvisor);
            RestartState(reference, ProxyListener.importerListener, "", "R1", col.m_ErrorDatabase, col.processDatabase.publisherAdvisor);
            RestartState(reference, ProxyListener._ClientListener, "", "R2", col.m_ErrorDatabase, col.processDatabase.m_ConsumerAdvisor);
            RestartState(reference, ProxyListener.queueListener, "", "R3", col.m_ErrorDatabase, col.processDatabase.m_PageAdvisor);
            RestartState(reference, ProxyListener.m_ParamListener, "", "R3", col.m_ErrorDatabase, col.processDatabase._ThreadAdvisor);
            RestartState(reference, ProxyListener._EventListener, "", "R3", col.m_ErrorDatabase, col.processDatabase.annotationAdvisor);
        }
        /// <summary>
        /// Writes a string-keyed group. ValidateState adds the group's db_version header and
        /// returns its id, and each pair becomes an m_exception row under that id. A running index
        /// from 1 fills both class_type and sw_item, while key and value go to class_type2 and
        /// sw_item2. For example, { "a": "x", "b": "y" } gives rows (1, 1, "a", "x") and (2, 2,
        /// "b", "y"). A null or empty dictionary writes nothing, not even the header.
        /// </summary>
        private static void LogoutState(MySqlConnection spec, string b, string comp, string attr2, int flagsresult3, Dictionary<string, string> result4)
        {
            if (result4 == null || result4.Count == 0)
                return;
            int cv_min = ValidateState(spec, b, comp, attr2, flagsresult3);
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO m_exception ( ");
            SQL.Append("version_item, class_type, last_end,class_type2,sw_item,sw_item2,remark) ");
            SQL.Append("VALUES (@version_item, @class_type, @last_end,@class_type2,@sw_item,@sw_item2,@remark) ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = spec;
            sqlCmd.CommandType = CommandType.Text;
            int index = 0;
            foreach (var p in result4)
            {
                index++;
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@version_item", cv_min);
                sqlCmd.Parameters.AddWithValue("@class_type", index);
                sqlCmd.Parameters.AddWithValue("@sw_item", index);
                sqlCmd.Parameters.AddWithValue("@class_type2", p.Key);
                sqlCmd.Parameters.AddWithValue("@sw_item2", p.Value);
                // The caller gives no end or remark for these rows, so both are written as NULL.
                sqlCmd.Parameters.AddWithValue("@last_end", null);
                sqlCmd.Parameters.AddWithValue("@remark", null);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Copies one version's db_version and m_exception rows for the repositoryListener product
        /// back into the same tables via INSERT ... SELECT. It then writes vis as a new code group
        /// under that version through RestartState. Everything runs in one transaction.
        /// </summary>
        public static void CountState(int min_setup, Dictionary<byte, string> vis)
        {
            MySqlConnection conn = null;
            MySqlTransaction trans = null;
            try
            {
                conn = ExpressionAdvisorMapper.FillState();
                trans = conn.BeginTransaction();
                string[] sqlCreate = new string[] {
                    "INSERT INTO db_version ( version_item, version_date,addby,adddate,modifyby,modifydate) SELECT version_item,version_date,addby,CURRENT_TIMESTAMP() as adddate,modifyby,CURRENT_TIMESTAMP() as modifydate FROM db_version WHERE version_item = '"
                        + min_setup + "' AND prod_id = '" + ProxyListener.repositoryListener + "' limit 1",
                    "INSERT INTO m_exception ( version_item,class_type,last_end,item_val,item_status,class_type2,sw_item,sw_item2,append_body_hex,append_body_asc,remark,user_id,abend_key,abend_desc,modifydate) SELECT version_item,class_type,last_end,item_val,item_status,class_type2,sw_item,sw_item2,append_body_hex,append_body_asc,remark,user_id,abend_key,abend_desc,CURRENT_TIMESTAMP() as modifydate FROM m_exception WHERE version_item = '"
                        + min_setup + "' AND prod_id = '" + ProxyListener.repositoryListener + "'" };
                CalcState(conn, sqlCreate);
                RestartState(conn, ProxyListener.repositoryListener, "", "云", min_setup, vis);
                trans.Commit();
            }
            catch (Exception err)
            {
                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex)
                {
                    m_TokenListener.CompareError(ex);
                }
                m_TokenListener.CompareError(err);
                throw err;
            }
            finally
            {
                if (conn != null)
                    conn.Close();

            }
        }
        /// <summary>
        /// Runs each SQL text in pred, in array order, on the caller's connection with a fresh
        /// command and no parameters. A failing statement stops the loop and leaves the earlier
        /// ones to the caller's rollback.
        /// </summary>
        private static void CalcState(MySqlConnection instance, string[] pred)
        {
            MySqlCommand sqlCmd = null;
            foreach (string idx in pred)
            {
                sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = idx;
                sqlCmd.Connection = instance;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Writes a ushort-keyed group. ValidateState creates the header and returns its id. Each
        /// pair then becomes an m_exception row, in the dictionary's enumeration order: class_type
        /// is a running index from 1, sw_item the key and sw_item2 the value. A null or empty
        /// dictionary writes nothing, not even the header.
        /// </summary>
        private static void OrderState(MySqlConnection spec, string cfg, string helper, string t2, int second3ID, Dictionary<ushort, string> item4)
        {
            if (item4 == null || item4.Count == 0)
                return;
            int wrapper_val = ValidateState(spec, cfg, helper, t2, second3ID);
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO m_exception ( ");
            SQL.Append("version_item,item_val,class_type,last_end,class_type2,sw_item,sw_item2,remark) ");
            SQL.Append("VALUES (@version_item,@item_val,@class_type,@last_end,@class_type2,@sw_item,@sw_item2,@remark) ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = spec;
            sqlCmd.CommandType = CommandType.Text;
            int index = 0;
            foreach (var p in item4)
            {
                index++;
                sqlCmd.Parameters.Clear();
                sqlCmd.Parameters.AddWithValue("@version_item", wrapper_val);
                sqlCmd.Parameters.AddWithValue("@class_type", index);
                sqlCmd.Parameters.AddWithValue("@sw_item", p.Key);
                sqlCmd.Parameters.AddWithValue("@sw_item2", p.Value);
                // The caller gives none of these four for the rows, so they are written as NULL.
                sqlCmd.Parameters.AddWithValue("@item_val", null);
                sqlCmd.Parameters.AddWithValue("@last_end", null);
                sqlCmd.Parameters.AddWithValue("@class_type2", null);
                sqlCmd.Parameters.AddWithValue("@remark", null);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Adapts byte-keyed groups to OrderState by copying them into a ushort-keyed dictionary.
        /// Every byte fits in a ushort, so a key such as 200 stays 200 and no pair is lost. last4
        /// must not be null, because the foreach runs before OrderState's own null check.
        /// </summary>
        private static void RestartState(MySqlConnection task, string result, string third, string pol2, int num_caller3, Dictionary<byte, string> last4)
        {
            Dictionary<ushort, string> lastugi = new Dictionary<ushort, string>();
            foreach (KeyValuePair<byte, string> kv in last4)
            {
                lastugi[kv.Key] = kv.Value;
            }
            OrderState(task, result, third, pol2, num_caller3, lastugi);
        }
        /// <summary>
        /// Upserts a db_version header with prod_id cfg3, rule_id col, category temp and
        /// category_count spec2, then returns the id FindState reads on the same connection.
        /// </summary>
        private static int ValidateState(MySqlConnection res, string col, string temp, string spec2, int cfg3)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO db_version ( ");
            SQL.Append("prod_id,rule_id,category,category_count) ");
            SQL.Append("VALUES (@prod_id,@rule_id,@category,@category_count) ");
            SQL.Append("ON DUPLICATE KEY UPDATE  ");
            SQL.Append("modifydate = CURRENT_TIMESTAMP() ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = res;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@rule_id", col);
            sqlCmd.Parameters.AddWithValue("@category", temp);
            sqlCmd.Parameters.AddWithValue("@category_count", spec2);
            sqlCmd.Parameters.AddWithValue("@prod_id", cfg3);
            sqlCmd.ExecuteNonQuery();
            return FindState(res);
        }
        /// <summary>
        /// Records in text_pwd that version indexOfpred uses the temp_pwd row with id startstate;
        /// the id is written into file_name.
        /// </summary>
        private static void ConnectState(MySqlConnection def, int indexOfpred, int startstate)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("Insert Into text_pwd set version_item=@version_item,file_name=@file_name, ");
            SQL.Append("upload_by=@upload_by,upload_date=@upload_date");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = def;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@version_item", indexOfpred);
            sqlCmd.Parameters.AddWithValue("@file_name", startstate);
            sqlCmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Inserts one temp_pwd row holding the file name and its bytes. The caller reads the new
        /// row's id right afterwards with FindState.
        /// </summary>
        private static void ComputeState(MySqlConnection def, string selection, byte[] proc)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("Insert Into temp_pwd set file_name=@file_name,file_data=@file_data");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = def;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@file_name", selection);
            sqlCmd.Parameters.AddWithValue("@file_data", proc);
            sqlCmd.ExecuteNonQuery();
        }
        private static int FindState(MySqlConnection spec)
        {
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = "select @@identity ";
            sqlCmd.Connection = spec;
            sqlCmd.CommandType = CommandType.Text;
            MySqlDataAdapter sqlDA = new MySqlDataAdapter(sqlCmd);
            DataTable dtMax = new DataTable();
            sqlDA.Fill(dtMax);
            if (dtMax.Rows.Count == 0)
                throw new Exception("無法擷取最大流水號參照值");
            object maxObj = dtMax.Rows[0][0];
            m_TokenListener.log("最大的流水號: " + maxObj.ToString());
            return Convert.ToInt32(maxObj);
        }
        /// <summary>
        /// Writes the login row for a new version. Kind CT inserts the account, password, sys_id
        /// and version. Kind DP inserts only the version, with _CustomerDatabase as user_pwd. Any
        /// other kind writes nothing.
        /// </summary>
        private static void RegisterState(MySqlConnection init, DatabaseDatabase pred)
        {
            if (pred.m_PublisherDatabase == DatabaseDatabase.CoverageState.CT)
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT Into t_login  ");
                SQL.Append("(account,user_pwd,sys_id,version_item)  ");
                SQL.Append("VALUES (@account,@user_pwd,@sys_id,@version_item) ");
                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = init;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.AddWithValue("@version_item", pred.serializerDatabase);
                sqlCmd.Parameters.AddWithValue("@user_pwd", pred.m_ThreadDatabase);
                sqlCmd.Parameters.AddWithValue("@sw_type", pred.annotationDatabase);
                sqlCmd.Parameters.AddWithValue("@item_val3", pred.m_RoleDatabase);
                sqlCmd.ExecuteNonQuery();
            }
            else if (pred.m_PublisherDatabase == DatabaseDatabase.CoverageState.DP)
            {
                StringBuilder SQL = new StringBuilder();
                SQL.Append("INSERT Into t_login  ");
                SQL.Append("(version_item,user_pwd)  ");
                SQL.Append("VALUES (@version_item,@user_pwd) ");
                MySqlCommand sqlCmd = new MySqlCommand();
                sqlCmd.CommandText = SQL.ToString();
                sqlCmd.Connection = init;
                sqlCmd.CommandType = CommandType.Text;
                sqlCmd.Parameters.AddWithValue("@version_item", pred.serializerDatabase);
                sqlCmd.Parameters.AddWithValue("@user_pwd", pred._CustomerDatabase);
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Inserts the IVERSION header of a new version from reg, with memo fixed to an empty
        /// string and monkey_type set to the name of m_PublisherDatabase. InitState reads this
        /// insert's id next.
        /// </summary>
        private static void PrintState(MySqlConnection instance, DatabaseDatabase reg)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT Into IVERSION (");
            SQL.Append("version_item,version_date,info_name,info_code,version_code,version_flag, ");
            SQL.Append("monkey_type,monkey_msg,data_order,version_item_value,data_order_value, ");
            SQL.Append("memo) VALUES (");
            SQL.Append("@version_item,@version_date,@info_name,@info_code,@version_code,@version_flag, ");
            SQL.Append("@monkey_type,@monkey_msg,@data_order,@item_val,@item_val2, ");
            SQL.Append("'') ");
            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = instance;
            sqlCmd.CommandType = CommandType.Text;
            sqlCmd.Parameters.AddWithValue("@version_item", reg.serializerDatabase);
            sqlCmd.Parameters.AddWithValue("@user_pwd", reg.m_ThreadDatabase);
            sqlCmd.Parameters.AddWithValue("@sw_type", reg.annotationDatabase);
            sqlCmd.Parameters.AddWithValue("@info_name", reg.m_RoleDatabase);
            sqlCmd.Parameters.AddWithValue("@info_code", reg._CustomerDatabase);
            sqlCmd.Parameters.AddWithValue("@version_code", reg.consumerDatabase);
            sqlCmd.Parameters.AddWithValue("@version_flag", reg.m_HelperDatabase);
            sqlCmd.Parameters.AddWithValue("@ui_opt1", reg.candidateDatabase);
            sqlCmd.Parameters.AddWithValue("@modifydate", reg._StateDatabase);
            sqlCmd.Parameters.AddWithValue("@ui_opt2", "1");
            sqlCmd.Parameters.AddWithValue("@monkey_type", reg.m_PublisherDatabase.ToString());
            sqlCmd.Parameters.AddWithValue("@version_date", reg._ParamsDatabase);
            sqlCmd.Parameters.AddWithValue("@body_str", reg.decoratorDatabase);
            sqlCmd.ExecuteNonQuery();
        }
        private static void SetupState(MySqlConnection last, DatabaseDatabase ivk, List<WatcherFieldWatcher> helper)
        {
            StringBuilder SQL = new StringBuilder();
            SQL.Append("INSERT INTO m_exception ( ");
            SQL.Append("sw_type, class_type,item_pos, class_type,sw_item, class_type,sw_item2, ");
            SQL.Append("class_type4, class_type2, item_val, class_type3, class_type,sw_cause, ");
            SQL.Append("item_val2,class_type,last_end, class_type,sw_item, item_pos, ");
            SQL.Append("class_type2, item_val3,item_pos,monkey_type,start_time, end_time, pwd_lengs, ");
            SQL.Append("item_val4,addby, memo,item_item, class_type3, class_type3,ui_opt1, ");
            SQL.Append("add_xml,item_val6,item_item2,log_type,log_type3, msg_type,time_out_msec, user_id, item_val7, ");
            SQL.Append("user_id2, abend_key, abend_desc, remark, data_length, port_id) ");
            SQL.Append("VALUES ( ");
            SQL.Append("@version_item,@version_item,@class_type, @version_item,@item_val,@version_item,@data_order,  ");
            SQL.Append("@version_item,@item_status,@version_item,@monkey_msg,@version_item,@sw_type,  ");
            SQL.Append("@version_item,@version_item,@last_end,@version_item,@item_val,@sw_cause,  ");
            SQL.Append("@version_item,@item_status,@version_item,'',@version_item,'',@version_item,  ");
            SQL.Append("@version_item,@version_item,@version_item,@memo,@version_item,@version_item,@append_body_asc, ");
            SQL.Append("@add_xml,@version_item,@version_item,@log_path,@item_val,@inet_msg,@item_val,@user_id,@item_val, ");
            SQL.Append("@user_id,@prod_id,'',@remark,@item_val,@port_id) ");

            MySqlCommand sqlCmd = new MySqlCommand();
            sqlCmd.CommandText = SQL.ToString();
            sqlCmd.Connection = last;
            sqlCmd.CommandType = CommandType.Text;
            int data_order = 0;
            foreach (var inf in helper)
            {
                sqlCmd.Parameters.Clear();
                data_order++;
                sqlCmd.Parameters.AddWithValue("@version_item", ivk.m_ErrorDatabase);
                sqlCmd.Parameters.AddWithValue("@item_val", data_order);
                sqlCmd.Parameters.AddWithValue("@prod_id", inf.definitionHelper);
                sqlCmd.Parameters.AddWithValue("@last_end", inf._ProcHelper);
                sqlCmd.Parameters.AddWithValue("@item_val3", inf._IssuerCandidate);
                sqlCmd.Parameters.AddWithValue("@class_type5", inf.m_ResolverCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_item", inf.m_VisitorCandidate);
                sqlCmd.Parameters.AddWithValue("@ui_opt1", inf.m_FieldCandidate);
                sqlCmd.Parameters.AddWithValue("@item_status", inf.m_AdvisorCandidate);
                sqlCmd.Parameters.AddWithValue("@item_select", inf.observerCandidate);
                sqlCmd.Parameters.AddWithValue("@item_type", inf.listenerCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_item4", inf.databaseCandidate);
                sqlCmd.Parameters.AddWithValue("@item_pos", inf.errorCandidate);
                sqlCmd.Parameters.AddWithValue("@item_item", inf._SerializerCandidate);
                sqlCmd.Parameters.AddWithValue("@sw_cause", inf.publisherCandidate);
                sqlCmd.Parameters.AddWithValue("@item_val4", inf._PageCandidate);
                sqlCmd.Parameters.AddWithValue("@last_end2", inf.m_ThreadCandidate);
                sqlCmd.Parameters.AddWithValue("@ui_opt2", inf.annotationCandidate);
                sqlCmd.Parameters.AddWithValue("@abend_desc", inf.roleCandidate);
                sqlCmd.Parameters.AddWithValue("@monitor_id", inf.customerCandidate);
                sqlCmd.Parameters.AddWithValue("@damage_result", inf._ConsumerCandidate);
                sqlCmd.Parameters.AddWithValue("@use_type", inf.helperCandidate);
                sqlCmd.Parameters.AddWithValue("@check_type", inf._CandidateCandidate);
                sqlCmd.Parameters.AddWithValue("@item_val5", inf.m_StateCandidate == null ? inf.m_AdapterCandidate : inf.m_StateCandidate.Length > 0 ? inf.m_StateCandidate[0] : "");
                sqlCmd.Parameters.AddWithValue("@table_id", inf.m_StateCandidate == null ? "" : inf.m_StateCandidate.Length > 1 ? inf.m_StateCandidate[1] : "");
                sqlCmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns null for null, and otherwise the text from MySqlHelper.EscapeString, which
        /// backslash-escapes quote and backslash characters inside a single-quoted literal. C#
        /// concatenation turns a null result into an empty string, so a null value ends up as '' in
        /// the SQL.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }
        /// <summary>
        /// Each new instance calls InvocationVisitorResolver.PopFilter again; the static fields are
        /// not touched.
        /// </summary>
        public ManagerListener()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }
        /// <summary>
        /// The runtime runs this once, before the first use of any static member, so every method
        /// can rely on m_TokenListener and utilsListener being set. If it throws, every later use
        /// of the type fails with TypeInitializationException.
        /// </summary>
        static ManagerListener()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            m_TokenListener = HelperField.CalculateError();
            // Read once here, so an impersonation started later in the process does not change the
            // name written to rows.
            utilsListener = WindowsIdentity.GetCurrent().Name;
        }
    }
}
