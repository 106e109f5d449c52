/*
 * Builds DatabaseDatabase records and WatcherFieldWatcher lists from ADO.NET data rows, and
 * renders four of a record's text fields as one string. CreateAdapter reads one DataRow into a new
 * instance. It converts three columns to int, one to a DateTime with a fixed format and one to the
 * CoverageState enum. WriteAdapter turns every row of a DataTable into a WatcherFieldWatcher, and
 * SortAdapter joins text fields with separators. Every column name, the date format and the
 * separators come from AnnotationAdvisorRule.AwakeSingleton lookups, so rows must carry columns
 * under exactly those names or the DataRow indexer throws.
 */
using System;
using System.Text;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Consumers;
using WeldaRex.Services;

namespace LantaDex.Definitions
{
  public class DatabaseDatabase
  {
    /// <summary>
    /// CreateAdapter reads these values from text without regard to case, so "ct" and "CT" both
    /// give CT.
    /// </summary>
    public enum CoverageState
    {
      CT, DP, CDM
    }

    public int m_ErrorDatabase;
    public int serializerDatabase;
    /// <summary>
    /// CT applies only to instances made with the constructor directly, because CreateAdapter
    /// always assigns this field or throws.
    /// </summary>
    public CoverageState m_PublisherDatabase = CoverageState.CT;
    public string m_PageDatabase;
    public string m_ThreadDatabase;
    public string annotationDatabase;
    public string m_RoleDatabase;
    public string _CustomerDatabase;
    public string consumerDatabase;
    public int m_HelperDatabase;
    public string candidateDatabase;
    public DateTime _StateDatabase;
    public string _AdapterDatabase;
    public string _ParamsDatabase;
    public string decoratorDatabase;
    /// <summary>
    /// These three collections start empty, and processDatabase and _RulesDatabase stay null, since
    /// neither static method here assigns them.
    /// </summary>
    public Dictionary<string, byte[]> _IteratorDatabase = new Dictionary<string, byte[]>();
    public Wrappers.MappingThreadWrapper processDatabase;
    public List<Composer.ObserverListener.WatcherFieldWatcher> m_InfoDatabase = new List<Composer.ObserverListener.WatcherFieldWatcher>();
    public List<DatabaseDatabase> _ExceptionDatabase = new List<DatabaseDatabase>();
    public RepositoryField.DatabaseHelper _RulesDatabase;

    public DatabaseDatabase()
    {
      InvocationVisitorResolver.PopFilter();
    }

    /// <summary>
    /// Appends m_PageDatabase, m_ThreadDatabase, annotationDatabase and m_RoleDatabase in that
    /// order, each followed by a looked-up separator. The first three use the same separator and
    /// the last a different one. A null field appends nothing, so its separator follows the
    /// previous one directly.
    /// </summary>
    public string SortAdapter()
    {
      StringBuilder res = new StringBuilder();

      res.Append(m_PageDatabase).Append(AnnotationAdvisorRule.AwakeSingleton(210));
      res.Append(m_ThreadDatabase).Append(AnnotationAdvisorRule.AwakeSingleton(210));
      res.Append(annotationDatabase).Append(AnnotationAdvisorRule.AwakeSingleton(210));
      res.Append(m_RoleDatabase).Append(AnnotationAdvisorRule.AwakeSingleton(135354));

      return res.ToString();
    }

    /// <summary>
    /// Produces one WatcherFieldWatcher per row in table order, so an empty table gives an empty
    /// list. Each value goes through ToString, which turns a DBNull cell into an empty string
    /// instead of failing, while a missing column throws.
    /// </summary>
    public static List<Composer.ObserverListener.WatcherFieldWatcher> WriteAdapter(DataTable config)
    {
      List<Composer.ObserverListener.WatcherFieldWatcher> inputs = new List<Composer.ObserverListener.WatcherFieldWatcher>();

      foreach (DataRow row in config.Rows)
      {
        Composer.ObserverListener.WatcherFieldWatcher input = new Composer.ObserverListener.WatcherFieldWatcher();
        input.definitionHelper = row[AnnotationAdvisorRule.AwakeSingleton(81058)].ToString();
        input._ProcHelper = row[AnnotationAdvisorRule.AwakeSingleton(85232)].ToString();
        input._IssuerCandidate = row[AnnotationAdvisorRule.AwakeSingleton(91786)].ToString();
        input.m_ResolverCandidate = row[AnnotationAdvisorRule.AwakeSingleton(81516)].ToString();
        input.m_VisitorCandidate = row[AnnotationAdvisorRule.AwakeSingleton(87108)].ToString();
        input.m_FieldCandidate = row[AnnotationAdvisorRule.AwakeSingleton(47990)].ToString();
        input.m_AdvisorCandidate = row[AnnotationAdvisorRule.AwakeSingleton(48012)].ToString();
        input.observerCandidate = row[AnnotationAdvisorRule.AwakeSingleton(85126)].ToString();
        input.listenerCandidate = row[AnnotationAdvisorRule.AwakeSingleton(85250)].ToString();
        input.databaseCandidate = row[AnnotationAdvisorRule.AwakeSingleton(81592)].ToString();
        input.errorCandidate = row[AnnotationAdvisorRule.AwakeSingleton(81606)].ToString();
        input._SerializerCandidate = row[AnnotationAdvisorRule.AwakeSingleton(135366)].ToString();
        input.publisherCandidate = row[AnnotationAdvisorRule.AwakeSingleton(81648)].ToString();
        input._PageCandidate = row[AnnotationAdvisorRule.AwakeSingleton(91814)].ToString();
        input.m_ThreadCandidate = row[AnnotationAdvisorRule.AwakeSingleton(135380)].ToString();
        input.annotationCandidate = row[AnnotationAdvisorRule.AwakeSingleton(81684)].ToString();
        input.roleCandidate = row[AnnotationAdvisorRule.AwakeSingleton(85278)].ToString();
        input.customerCandidate = row[AnnotationAdvisorRule.AwakeSingleton(135402)].ToString();
        input._ConsumerCandidate = row[AnnotationAdvisorRule.AwakeSingleton(87086)].ToString();
        input.helperCandidate = row[AnnotationAdvisorRule.AwakeSingleton(87064)].ToString();
        input._CandidateCandidate = row[AnnotationAdvisorRule.AwakeSingleton(135430)].ToString();
        // m_StateCandidate always has two entries. Its first entry and m_AdapterCandidate read the
        // same column, so they hold the same text.
        input.m_StateCandidate = new string[2];
        input.m_StateCandidate[0] = row[AnnotationAdvisorRule.AwakeSingleton(85140)].ToString();
        input.m_StateCandidate[1] = row[AnnotationAdvisorRule.AwakeSingleton(135446)].ToString();
        input.m_AdapterCandidate = row[AnnotationAdvisorRule.AwakeSingleton(85140)].ToString();
        input.infoCandidate = row[AnnotationAdvisorRule.AwakeSingleton(135474)].ToString();

        inputs.Add(input);
      }

      return inputs;
    }

    public static DatabaseDatabase CreateAdapter(DataRow instance)
    {
      DatabaseDatabase cmd = new DatabaseDatabase();
      // Convert.ToInt32 throws on a DBNull or non-numeric cell, so these integer columns must be
      // filled.
      cmd.m_ErrorDatabase = Convert.ToInt32(instance[AnnotationAdvisorRule.AwakeSingleton(85320)]);
      cmd.serializerDatabase = Convert.ToInt32(instance[AnnotationAdvisorRule.AwakeSingleton(68800)]);
      cmd.m_PageDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(68636)].ToString();
      cmd.m_ThreadDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(135498)].ToString();
      cmd.annotationDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(135526)].ToString();
      cmd.m_RoleDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(135562)].ToString();
      cmd._CustomerDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(48452)].ToString();
      cmd.consumerDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(115448)].ToString();
      cmd.m_HelperDatabase = Convert.ToInt32(instance[AnnotationAdvisorRule.AwakeSingleton(135600)]);
      cmd.candidateDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(105346)].ToString();
      // The cell's text must match the looked-up format exactly or FormatException is thrown. The
      // invariant culture keeps the result independent of the machine's locale.
      cmd._StateDatabase = DateTime.ParseExact(instance[AnnotationAdvisorRule.AwakeSingleton(86040)].ToString(), AnnotationAdvisorRule.AwakeSingleton(86438), System.Globalization.CultureInfo.InvariantCulture);
      cmd._AdapterDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(105364)].ToString();
      cmd._ParamsDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(105654)].ToString();
      cmd.decoratorDatabase = instance[AnnotationAdvisorRule.AwakeSingleton(34646)].ToString();
      try
      {
        // Parsing ignores case, and Enum.Parse also accepts numeric text, so "1" gives DP.
        cmd.m_PublisherDatabase = (CoverageState)Enum.Parse(typeof(CoverageState), instance[AnnotationAdvisorRule.AwakeSingleton(135622)].ToString(), true);
      }
      catch (Exception )
      {
        // Any parse failure is replaced by a plain Exception whose message ends with the raw cell
        // text, so the original exception type is not passed on.
        throw new Exception(AnnotationAdvisorRule.AwakeSingleton(135650) + instance[AnnotationAdvisorRule.AwakeSingleton(135622)].ToString());
      }
      return cmd;
    }
  }
}
