/*
 * Holds a record of six integers, thirteen strings, an integer list and an optional list of
 * DefinitionConsumer entries, and can copy itself deeply.
 */
using System.Collections.Generic;

using WeldaRex.Consumers;
using WeldaRex.Resolver;

namespace WeldaRex.Pools
{
  public class PageDatabasePool
  {
    public int _ObjectDatabase;
    public int _ReaderDatabase;
    public int instanceDatabase;
    public int m_ParserDatabase;
    public int _BaseDatabase;
    public int refDatabase;
    public string m_SystemDatabase;
    public string _StatusDatabase;
    public string _TagDatabase;
    public string productDatabase;
    public string m_RuleDatabase;
    public string _ComparatorDatabase;
    public string m_SingletonDatabase;
    public string m_BroadcasterDatabase;
    public string watcherDatabase;
    public string m_WorkerDatabase;
    public string m_ParameterDatabase;
    public string _ComposerDatabase;
    public string m_PredicateDatabase;
    public List<int> m_AccountDatabase = new List<int>();
    /// <summary>
    /// May be null, and PatchAdapter keeps it null in the copy rather than creating an empty list.
    /// </summary>
    public List<DefinitionConsumer> m_PropertyDatabase;

    public PageDatabasePool()
    {
      InvocationVisitorResolver.PopFilter();
    }

    /// <summary>
    /// Returns a copy that shares no mutable state with this instance. Integer and string fields
    /// are assigned, while both lists are rebuilt, so adding to or editing the copy's lists leaves
    /// the original untouched.
    /// </summary>
    public PageDatabasePool PatchAdapter()
    {
      PageDatabasePool desc = new PageDatabasePool();
      desc._ObjectDatabase = _ObjectDatabase;
      desc._ReaderDatabase = _ReaderDatabase;
      desc.instanceDatabase = instanceDatabase;
      desc.m_ParserDatabase = m_ParserDatabase;
      desc._BaseDatabase = _BaseDatabase;
      desc.refDatabase = refDatabase;
      desc.m_SystemDatabase = m_SystemDatabase;
      desc._StatusDatabase = _StatusDatabase;
      desc._TagDatabase = _TagDatabase;
      desc.productDatabase = productDatabase;
      desc.m_RuleDatabase = m_RuleDatabase;
      desc._ComparatorDatabase = _ComparatorDatabase;
      desc.m_SingletonDatabase = m_SingletonDatabase;
      desc.m_BroadcasterDatabase = m_BroadcasterDatabase;
      desc.watcherDatabase = watcherDatabase;
      desc._ComposerDatabase = _ComposerDatabase;
      desc.m_PredicateDatabase = m_PredicateDatabase;
      desc.m_WorkerDatabase = m_WorkerDatabase;
      desc.m_ParameterDatabase = m_ParameterDatabase;

      // The copy's own list comes from the field initializer, and AddRange fills it with the same
      // ids in the same order.
      desc.m_AccountDatabase.AddRange(m_AccountDatabase);

      if (m_PropertyDatabase != null)
      {
        desc.m_PropertyDatabase = new List<DefinitionConsumer>();

        foreach (DefinitionConsumer def in m_PropertyDatabase)
        {
          // Each entry is copied through VerifyAdapter, so the new list holds new
          // DefinitionConsumer objects in the original order. A null entry would throw here.
          desc.m_PropertyDatabase.Add(def.VerifyAdapter());
        }
      }

      return desc;
    }
  }
}
