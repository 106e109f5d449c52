/*
 * Opens MySQL connections from a connection string built on first use and runs SQL text into
 * DataTables. Each query uses its own connection, which is closed before it returns. The string is
 * cached in a static field, so a change to the server setting after the first connection is not
 * seen in this process. query(string) passes the SQL to MMIWebClient instead when
 * MMI_SQL_Util.IS_HTTP is set, and convertToIN formats integer lists for SQL IN clauses.
 */
namespace WeldaRex.mmi_db
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using MySql.Data;
    using MySql.Data.MySqlClient;

    public class MySQLUtil
    {
        private static LogBinMsg _log = LogBinMsg.getLog();
        private static string ConnectionString = "";
        public static string default_server_ip = "10.30.20.4";
        /// <summary>
        /// While this is true, each SQL text run over a direct connection is written to the log
        /// first.
        /// </summary>
        private static bool IS_DEBUG = true;

        /// <summary>
        /// Builds the connection string once, with the server from the mysql_server_ip setting
        /// (this machine when unset). The connect timeout is in seconds, so an unreachable
        /// server fails after about 8 seconds.
        /// </summary>
        private static void initConnectionString()
        {
            string server = PrefUtil.getValue(PrefUtil.mysql_server_ip);
            if (server.Length == 0)
            {
                server = "127.0.0.1";
            }
            ConnectionString = "server=" + server + ";Connect Timeout=8;uid=mmi;pwd=DB_PASSWORD_PLACEHOLDER;database=mmi;SslMode=none";
        }

        /// <summary>
        /// Returns an open connection that the caller must close. The connection string is built
        /// only while it is still empty.
        /// </summary>
        public static MySqlConnection getConn()
        {
            try
            {
                if (ConnectionString.Length == 0)
                {
                    initConnectionString();
                }
                MySqlConnection connection = new MySqlConnection {
                    ConnectionString = ConnectionString
                };
                connection.Open();
                return connection;
            }
            catch (MySqlException exception)
            {
                // Two MySqlException numbers are turned into plain messages; any other error is
                // rethrown.
                if (exception.Number == 0)
                {
                    throw new Exception("Cannot connect to server.");
                }
                if (exception.Number == 0x41d)
                {
                    throw new Exception("Invalid username/password, please try again");
                }
                throw exception;
            }
            catch (Exception exception2)
            {
                throw exception2;
            }
        }

        /// <summary>
        /// The connection is opened inside this method and is closed before it returns.
        /// </summary>
        public static DataTable query(MySqlConnection conn, string sql)
        {
            DataTable dataTable = new DataTable();
            MySqlConnection opened = null;
            try
            {
                opened = getConn();
                conn = opened;
                if (IS_DEBUG)
                {
                    _log.log("[SQL]" + sql);
                }
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn);
                adapter.Fill(dataTable);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                if (null != opened)
                {
                    opened.Close();
                }
            }
            return dataTable;
        }

        public static DataTable query(string sql)
        {
            if (MMI_SQL_Util.IS_HTTP)
            {
                // On this path no connection is opened and nothing is logged here.
                return WeldaRex.mmi_util.MMIWebClient.query_sql(sql);
            }
            MySqlConnection conn = null;
            DataTable dataTable = new DataTable();
            try
            {
                conn = getConn();
                if (IS_DEBUG)
                {
                    _log.log("[SQL]" + sql);
                }
                MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn);
                // CommandTimeout is in seconds, so one query may run for about 13.9 hours before
                // it is cut off.
                adapter.SelectCommand.CommandTimeout = 50000;
                adapter.Fill(dataTable);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                if (null != conn)
                {
                    conn.Close();
                }
            }
            return dataTable;
        }

        public static string convertToIN(List<int> list)
        {
            StringBuilder builder = new StringBuilder();
            // An empty list gives ('') rather than (), which MySQL rejects as a syntax error.
            // Duplicates and order are kept, so [3, 5, 3] gives (3,5,3).
            if (list.Count == 0)
            {
                return "('')";
            }
            foreach (int num in list)
            {
                if (builder.Length > 0)
                {
                    builder.Append(",");
                }
                builder.Append(num);
            }
            return ("(" + builder.ToString() + ")");
        }
    }
}
