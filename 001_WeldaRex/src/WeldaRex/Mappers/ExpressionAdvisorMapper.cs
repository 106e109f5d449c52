/*
 * Wraps MySQL access behind static helpers that share one lazily built connection string. The
 * static constructor sets a default database name, an empty connection string and a logger, and
 * turns logging on. FillState builds the string through AddState on first use and opens a new
 * connection on each call. RevertState and CancelAdapter run a query into a DataTable, log it when
 * logging is enabled and close the connection in finally. SetAdapter formats an integer list as
 * query text.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using WeldaRex.Rules;
using WeldaRex.Resolver;

namespace WeldaRex.Mappers
{
  public class ExpressionAdvisorMapper
  {
    public static string m_MethodListener;
    static string m_ReponseListener;
    static HelperField m_RegistryListener;
    static bool contextListener;

    public ExpressionAdvisorMapper()
    {
      InvocationVisitorResolver.PopFilter();
    }

    static ExpressionAdvisorMapper()
    {
      InvocationVisitorResolver.PopFilter();
      m_MethodListener = AnnotationAdvisorRule.AwakeSingleton(135330);
      m_ReponseListener = "";
      m_RegistryListener = HelperField.CalculateError();
      contextListener = true;
    }
    /// <summary>
    /// Formar la cadena de conexión.
    /// </summary>
    static private void AddState()
    {
      // Reads the configured name under a looked-up key. When that is empty, the default is used
      // and handed to FindListener under the same key.
      string var_database = AuthenticationAdvisorMapper.ConnectListener(AnnotationAdvisorRule.AwakeSingleton(135000));
      if (var_database.Length == 0)
      {
        var_database = m_MethodListener;
        AuthenticationAdvisorMapper.FindListener(AnnotationAdvisorRule.AwakeSingleton(135000), var_database);
      }

      // Built once: FillState calls AddState only while this string is empty, so later changes to
      // the setting are not picked up.
      m_ReponseListener = AnnotationAdvisorRule.AwakeSingleton(135034) + var_database + AnnotationAdvisorRule.AwakeSingleton(135052);
    } // EonnectionString
    /// <summary>
    /// Abstraer la conexión.
    /// </summary>
    /// <returns></returns>
    static public MySqlConnection FillState()
    {
      try
      {
        if (m_ReponseListener.Length == 0) { AddState(); }
        MySqlConnection registry_asset = new MySqlConnection();
        registry_asset.ConnectionString = m_ReponseListener;
        // The caller owns the opened connection and must close it; the two query methods here do
        // so in their finally blocks.
        registry_asset.Open();
        return registry_asset;
      }
      catch (MySqlException err)
      {
        // Only error numbers 0 and 1045, MySQL's access-denied code, get their own messages. Any
        // other MySqlException is rethrown.
        if (err.Number == 0)
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135160));
        else if (err.Number == 1045)
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135214));
        else
          throw err;
      }
    }//EondProc
    /// <summary>
    /// Obtener la tabla y su contenido en la base de datos.
    /// </summary>
    /// <param name="asset"></param>
    /// <param name="col"></param>
    /// <returns></returns>
    static public DataTable RevertState(MySqlConnection asset, string col)
    {
      DataTable table_registry = new DataTable();
      asset = null;
      try
      {
        asset = FillState();
        // Logging happens before the query runs, so a failing query is still logged.
        if (contextListener) m_RegistryListener.log(AnnotationAdvisorRule.AwakeSingleton(135304) + col);
        MySqlDataAdapter adapter_dictionary = new MySqlDataAdapter(col, asset);
        adapter_dictionary.Fill(table_registry);
      }
      catch (Exception err) { throw err; }
      finally { if (asset != null) asset.Close(); }
      return table_registry;
    }
    /// <summary>
    /// Emitir la consulta a la base de datos.
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    static public DataTable CancelAdapter(string info)
    {
      MySqlConnection asset = null;
      DataTable res = new DataTable();
      try
      {
        asset = FillState();
        if (contextListener) m_RegistryListener.log(AnnotationAdvisorRule.AwakeSingleton(135304) + info);
        MySqlDataAdapter adapter_dictionary = new MySqlDataAdapter(info, asset);
        adapter_dictionary.Fill(res);
      }
      catch (Exception err) { throw err; }
      finally { if (asset != null) asset.Close(); }
      return res;
    }
    /// <summary>
    /// Formar el Lis con los parámetros de búsqueda.
    /// </summary>
    /// <param name="identifiers"></param>
    /// <returns></returns>
    static public string SetAdapter(List<int> identifiers)
    {
      StringBuilder res = new StringBuilder();

      // An empty list returns a fixed text instead of empty delimiters. Otherwise, for [3, 7] the
      // result is the prefix, "3", the separator, "7" and the suffix.
      if (identifiers.Count == 0)
        return AnnotationAdvisorRule.AwakeSingleton(135318);
      else
      {
        foreach (int id in identifiers)
        {
          if (res.Length > 0) res.Append(AnnotationAdvisorRule.AwakeSingleton(5332));
          res.Append(id);
        }

        return AnnotationAdvisorRule.AwakeSingleton(42392) + res.ToString() + AnnotationAdvisorRule.AwakeSingleton(3380);
      }
    }
  }
}
