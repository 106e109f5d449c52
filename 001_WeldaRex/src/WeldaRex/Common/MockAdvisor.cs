/*
 * Turns an XML configuration string into the lookup tables of one MappingThreadWrapper, exposed as
 * printerAdvisor. The constructor reads an optional header element for a mode number and a few
 * attributes. ExcludeThread then feeds PushThread and picks where the mapping section comes from:
 * the same document, or two files named in the header. ListThread hands the first such section to
 * ReadThread, which builds SpecificationSerializer records and field watchers, and to
 * InstantiateThread, which routes each child by a lowercased attribute to static helpers that fill
 * keyed dictionaries. The header must be read first because InstantiateThread consults
 * _ValAdvisor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using LantaDex.Connections;
using LantaDex.Wrappers;
using LantaDex.Readers;
using LantaDex.Composer;
using WeldaRex.Resolver;
using WeldaRex.Services;
using WeldaRex.Rules;
using WeldaRex.Filters;
namespace WeldaRex.Common
{
  public class MockAdvisor
  {
    /// <summary>
    /// Every parse step writes into this one wrapper, and the constructor creates a new one before
    /// reading anything.
    /// </summary>
    public MappingThreadWrapper printerAdvisor;
    /// <summary>
    /// Mode taken from the header: 0 when no header element exists, 1 when it exists without the
    /// numeric attribute, otherwise that attribute's integer. Only 0 changes behaviour, by shifting
    /// publisherAdvisor keys down by one.
    /// </summary>
    private int _ValAdvisor;
    /// <summary>
    /// Names ExcludeThread uses to locate the two external files; both stay empty when the header
    /// is absent.
    /// </summary>
    private string m_StructAdvisor;
    private string _SetterAdvisor;
    public MockAdvisor(string res)
    {
      InvocationVisitorResolver.PopFilter();
      printerAdvisor = new MappingThreadWrapper();
      _ValAdvisor = 0;
      m_StructAdvisor = "";
      _SetterAdvisor = "";
      XmlDocument doc = new XmlDocument();
      // LoadXml throws on malformed text and nothing here catches it, so a bad string aborts
      // construction.
      doc.LoadXml(res);
      // Only the count of this list matters; PushPublisher then fetches the header element itself
      // by the same name.
      List<XmlElement> clist = PrototypeObserverService.ExcludePublisher(doc.DocumentElement, AnnotationAdvisorRule.AwakeSingleton(48324));
      if (clist.Count == 0)
      {
        _ValAdvisor = 0;
      }
      else
      {
        XmlElement config = PrototypeObserverService.PushPublisher(doc.DocumentElement, AnnotationAdvisorRule.AwakeSingleton(48324));
        _ValAdvisor = 1;
        // An empty attribute keeps the mode at 1. Non-numeric text makes Convert.ToInt32 throw,
        // and because this sits outside the try below, the constructor fails.
        if (config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48340)).Length > 0)
        {
          _ValAdvisor = Convert.ToInt32(config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48340)));
        }
        // Failures in these three assignments are printed and swallowed, and the rest of the block
        // is skipped. If the first one throws, m_FilterAdvisor and getterAdvisor keep whatever
        // values the wrapper started with, while the two file names below are still read.
        try
        {
          if (config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48366)).Length > 0) printerAdvisor.specificationAdvisor = PrototypeObserverService.RegisterSerializer(config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48366)));
          if (config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48374)).Length > 0) printerAdvisor.m_FilterAdvisor = PrototypeObserverService.RegisterSerializer(config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48374)));
          printerAdvisor.getterAdvisor = config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48384));
        }
        catch (Exception ex)
        {
          Console.WriteLine(ex.Message);
        }
        m_StructAdvisor = config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48402));
        _SetterAdvisor = config.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48452));
      }
      // Runs in both branches. With no header the two file names are empty strings, which matters
      // only if the document also lacks an inline mapping section.
      ExcludeThread(doc);
    }
    private void ExcludeThread(XmlDocument param)
    {
      // PushThread is fed on every run, even with an empty list, so AddPage is called once per
      // construction.
      PushThread(PrototypeObserverService.ExcludePublisher(param.DocumentElement, AnnotationAdvisorRule.AwakeSingleton(47756)));
      // No inline mapping section means the tables come from two files. The first is resolved from
      // m_StructAdvisor, and the second from the value RegisterSerializer derives from
      // _SetterAdvisor.
      List<XmlElement> clist = PrototypeObserverService.ExcludePublisher(param.DocumentElement, AnnotationAdvisorRule.AwakeSingleton(48486));
      if (clist.Count == 0)
      {
        string file_url = ContainerListener.IncludeCandidate(m_StructAdvisor);
        string file3_url = ContainerListener.CloneCandidate(PrototypeObserverService.RegisterSerializer(_SetterAdvisor));
        // Only the first path gets a second lookup, through GlobalListener.CalculateHelper; a
        // missing second file fails at once.
        if (!File.Exists(file_url))
        {
          file_url = GlobalListener.CalculateHelper(m_StructAdvisor);
        }
        // The null check covers the fallback's result before File.Exists. The exception text wraps
        // the configured name, not the resolved path.
        if (file_url == null || !File.Exists(file_url)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(48510) + m_StructAdvisor + AnnotationAdvisorRule.AwakeSingleton(482));
        if (!File.Exists(file3_url)) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(48554) + _SetterAdvisor + AnnotationAdvisorRule.AwakeSingleton(482));
        XmlDocument doc = new XmlDocument();
        // RevertSerializer's result must be XML text. Both files pass through ListThread, and each
        // needs its own mapping section. The second file is applied last, so a key that both set
        // by indexer keeps the second file's value.
        doc.LoadXml(PrototypeObserverService.RevertSerializer(file_url));
        ListThread(doc);
        XmlDocument doc3 = new XmlDocument();
        doc3.LoadXml(PrototypeObserverService.RevertSerializer(file3_url));
        ListThread(doc3);
      }
      else
      {
        ListThread(param);
      }
    }
    private void ListThread(XmlDocument asset)
    {
      // Only the first matching section is read; extra sections are ignored, and having none at
      // all is fatal.
      List<XmlElement> clist = PrototypeObserverService.ExcludePublisher(asset.DocumentElement, AnnotationAdvisorRule.AwakeSingleton(48486));
      if (clist.Count == 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(48598));
      var config = clist[0];
      // Specification children are handled by ReadThread before InstantiateThread fills the
      // tag-routed tables.
      ReadThread(PrototypeObserverService.ExcludePublisher(config, AnnotationAdvisorRule.AwakeSingleton(48642)));
      InstantiateThread(PrototypeObserverService.ExcludePublisher(config, AnnotationAdvisorRule.AwakeSingleton(48664)));
    }
    /// <summary>
    /// Appends to globalAdvisor rather than replacing it, then calls AddPage on the wrapper.
    /// </summary>
    private void PushThread(List<XmlElement> v)
    {
      printerAdvisor.globalAdvisor.AddRange(v);
      printerAdvisor.AddPage();
    }
    private void InstantiateThread(List<XmlElement> last)
    {
      if (last.Count == 0) return;
      foreach (var element in last)
      {
        // Tags are compared after lowercasing, and the first match wins; unrecognised tags are
        // skipped silently. _ExporterListener and importerListener are compared without ToLower,
        // so they match only if already stored in lower case. Where present, the third argument is
        // a prefix stripped from names and the fourth is a second table that receives the same
        // entries.
        String tag = element.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(42370)).ToLower();
        if (tag.Equals(ProxyListener._ExporterListener))
          InterruptThread(element, printerAdvisor.databaseAdvisor, AnnotationAdvisorRule.AwakeSingleton(48688), printerAdvisor._ErrorAdvisor);
        else if (tag.Equals(ProxyListener.invocationListener.ToLower()))
          InterruptThread(element, printerAdvisor.serializerAdvisor, AnnotationAdvisorRule.AwakeSingleton(48708));
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48726)))
          InterruptThread(element, printerAdvisor.processAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48744)))
          InterruptThread(element, printerAdvisor.m_InfoAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48762)))
          InterruptThread(element, printerAdvisor.m_ExceptionAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48794)))
          InterruptThread(element, printerAdvisor._StateAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48816)))
          InterruptThread(element, printerAdvisor.m_AdapterAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48834)))
          InterruptThread(element, printerAdvisor.m_ParamsAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48858)))
          InterruptThread(element, printerAdvisor.decoratorAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48880)))
          InterruptThread(element, printerAdvisor._IteratorAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48366)))
          StartThread(element, printerAdvisor.policyAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48374)))
          StartThread(element, printerAdvisor.m_AttributeAdvisor);
        else if (tag.Equals(ProxyListener.importerListener))
        {
          // Fills publisherAdvisor, stripping the AwakeSingleton(48912) prefix from names.
          InterruptThread(element, printerAdvisor.publisherAdvisor, AnnotationAdvisorRule.AwakeSingleton(48912));
          // In mode 0 every key moves down by one into a new dictionary, which replaces the old
          // one. Key 5 becomes 4, and key 0 wraps through the byte cast to 255. The shift covers
          // the whole table, so entries from an earlier importer element are shifted again.
          if (_ValAdvisor == 0)
          {
            Dictionary<Byte, string> dict = new Dictionary<Byte, string>();
            foreach (KeyValuePair<Byte, string> entry in printerAdvisor.publisherAdvisor)
            {
              Byte cdyte = (Byte)(entry.Key - 1);
              dict[cdyte] = entry.Value;
            }
            printerAdvisor.publisherAdvisor = dict;
          }
        }
        else if (tag.Equals(ProxyListener.m_PoolListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_BaseAdvisor, "", printerAdvisor.m_RefAdvisor);
        else if (tag.Equals(ProxyListener.creatorListener.ToLower()))
          InterruptThread(element, printerAdvisor._StatusAdvisor);
        else if (tag.Equals(ProxyListener.m_StubListener.ToLower()))
          EnableThread(element, printerAdvisor._PredicateAdvisor);
        else if (tag.Equals(ProxyListener._DicListener.ToLower()))
          InterruptThread(element, printerAdvisor.tagAdvisor);
        else if (tag.Equals(ProxyListener._ConnectionListener.ToLower()))
          InterruptThread(element, printerAdvisor._ProductAdvisor);
        else if (tag.Equals(ProxyListener.testsListener.ToLower()))
          InterruptThread(element, printerAdvisor.ruleAdvisor);
        else if (tag.Equals(ProxyListener.serviceListener.ToLower()))
          InterruptThread(element, printerAdvisor._ComparatorAdvisor);
        else if (tag.Equals(ProxyListener.m_DispatcherListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_SingletonAdvisor);
        else if (tag.Equals(ProxyListener.m_DescriptorListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_BroadcasterAdvisor);
        else if (tag.Equals(ProxyListener._InitializerListener.ToLower()))
          InterruptThread(element, printerAdvisor._WatcherAdvisor);
        else if (tag.Equals(ProxyListener.m_TokenizerListener.ToLower()))
          InterruptThread(element, printerAdvisor._WorkerAdvisor);
        else if (tag.Equals(ProxyListener._AuthenticationListener.ToLower()))
          InterruptThread(element, printerAdvisor._ParameterAdvisor);
        else if (tag.Equals(AnnotationAdvisorRule.AwakeSingleton(48936)))
          InsertThread(element, printerAdvisor.accountAdvisor);
        else if (tag.Equals(ProxyListener._ItemListener.ToLower()))
          InterruptThread(element, printerAdvisor._RulesAdvisor, "", printerAdvisor._ObjectAdvisor);
        else if (tag.Equals(ProxyListener.m_SchemaListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_ReaderAdvisor);
        else if (tag.Equals(ProxyListener._AttrListener.ToLower()))
          InterruptThread(element, printerAdvisor.instanceAdvisor);
        else if (tag.Equals(ProxyListener._WrapperListener.ToLower()))
        {
          // The table is rebuilt for each element. Names become keys first; if that yields two
          // entries or fewer, it is rebuilt with values as keys instead. Three children with
          // distinct names keep the name-keyed form, while two children switch to value-keyed.
          // Duplicate names count once, so four children sharing two names also switch.
          printerAdvisor._ParserAdvisor.Clear();
          CheckThread(element, printerAdvisor._ParserAdvisor);
          if (printerAdvisor._ParserAdvisor.Count <= 2)
          {
            printerAdvisor._ParserAdvisor.Clear();
            CalculateThread(element, printerAdvisor._ParserAdvisor);
          }
        }
        else if (tag.Equals(ProxyListener.repositoryListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_PropertyAdvisor);
        else if (tag.Equals(ProxyListener.interceptorListener.ToLower()))
        {
          // Unlike the wrapper case, m_ComposerAdvisor is not cleared, so entries from repeated
          // elements accumulate and later names overwrite earlier ones.
          CheckThread(element, printerAdvisor.m_ComposerAdvisor);
        }
        else if (tag.Equals(ProxyListener._ClientListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_ConsumerAdvisor);
        else if (tag.Equals(ProxyListener.queueListener.ToLower()))
          InterruptThread(element, printerAdvisor.m_PageAdvisor);
        else if (tag.Equals(ProxyListener.m_ParamListener.ToLower()))
          InterruptThread(element, printerAdvisor._ThreadAdvisor);
        else if (tag.Equals(ProxyListener._EventListener.ToLower()))
          InterruptThread(element, printerAdvisor.annotationAdvisor);
      }
    }
    /// <summary>
    /// Static counterpart of FlushThread that reads comma-separated text instead of XML and
    /// registers each watcher through PatchThread. The list is cleared first. Cell 2 plus the
    /// AwakeSingleton(47580) suffix becomes the key, and cells 0 and 4 fill the other fields; cells
    /// 1 and 3 are unused. For example, 'a, b, c, d, e' gives key 'c' plus the suffix, field 'a'
    /// and database 'e'.
    /// </summary>
    public static void TestThread(MappingThreadWrapper item, string cont)
    {
      // Splitting on '\n' alone leaves a trailing '\r' at the end of cell 4, and Trim removes it.
      var rows = cont.Split('\n');
      item.m_ListenerAdvisor.Clear();
      foreach (var row in rows)
      {
        var acell = row.Split(',');
        // A line must split into exactly five cells, so a value that contains a comma drops its
        // whole line.
        if (acell.Length != 5) continue;
        // Header-row skip: the first cell is lowercased but not trimmed before the comparison, so
        // leading spaces stop it from matching.
        if (acell[0].ToLower().Equals(AnnotationAdvisorRule.AwakeSingleton(48980))) continue;
        ObserverListener.WatcherFieldWatcher afield = new ObserverListener.WatcherFieldWatcher();
        afield.observerCandidate = acell[2].Trim() + AnnotationAdvisorRule.AwakeSingleton(47580);
        afield.m_FieldCandidate = acell[0].Trim();
        afield.databaseCandidate = acell[4].Trim();
        item.m_ListenerAdvisor.Add(afield);
        item.PatchThread(afield.observerCandidate, afield);
      }
    }
    /// <summary>
    /// Replaces m_ListenerAdvisor with one watcher per rule element and registers each through
    /// CreateThread. ReadThread calls it when a spec element's attribute selects this path.
    /// </summary>
    public void FlushThread(XmlElement param)
    {
      printerAdvisor.m_ListenerAdvisor.Clear();
      List<XmlElement> rules = PrototypeObserverService.ExcludePublisher(param, AnnotationAdvisorRule.AwakeSingleton(48992));
      foreach (XmlElement rtn in rules)
      {
        ObserverListener.WatcherFieldWatcher afield = new ObserverListener.WatcherFieldWatcher();
        afield.observerCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(42370));
        afield.m_FieldCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49010));
        afield.databaseCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49022));
        afield.errorCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49036));
        printerAdvisor.m_ListenerAdvisor.Add(afield);
        // The suffix is appended only when missing, whereas TestThread always appends it. This
        // happens after the watcher is added to the list but before CreateThread registers it.
        if (!afield.observerCandidate.EndsWith(AnnotationAdvisorRule.AwakeSingleton(47580))) {
          afield.observerCandidate = afield.observerCandidate + AnnotationAdvisorRule.AwakeSingleton(47580);
        }
        printerAdvisor.CreateThread(afield.observerCandidate, afield);
      }
    }
    /// <summary>
    /// Each spec element's AwakeSingleton(47804) attribute decides how it is handled. One value
    /// routes it to FlushThread, another skips it, and anything else becomes a
    /// SpecificationSerializer whose rule children become InfoState records. That record is
    /// appended to _ObserverAdvisor even when it has no rules.
    /// </summary>
    private void ReadThread(List<XmlElement> spec)
    {
      foreach (var element in spec)
      {
        string info = element.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47804));
        if (info.Equals(AnnotationAdvisorRule.AwakeSingleton(49056)))
        {
          FlushThread(element);
          continue;
        }
        if (info.Equals(AnnotationAdvisorRule.AwakeSingleton(49064)))
        {
          continue;
        }
        SpecificationSerializer spec_info = new SpecificationSerializer();
        spec_info._FilterSerializer = PrototypeObserverService.RegisterSerializer(info);
        spec_info.m_GetterSerializer = element.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(42370));
        List<XmlElement> rules = PrototypeObserverService.ExcludePublisher(element, AnnotationAdvisorRule.AwakeSingleton(48992));
        foreach (XmlElement rtn in rules)
        {
          SpecificationSerializer.InfoState rule_info = new SpecificationSerializer.InfoState();
          rule_info.m_RulesState = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(42370));
          ObserverListener.WatcherFieldWatcher afield = new ObserverListener.WatcherFieldWatcher();
          afield.observerCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(42370));
          afield.m_FieldCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49010));
          afield.databaseCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49022));
          afield.errorCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49036));
          afield.annotationCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48052));
          afield.helperCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49070));
          afield._ConsumerCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49092));
          afield.listenerCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49114));
          afield.m_VisitorCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49142));
          afield.roleCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48040));
          afield.publisherCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(48064));
          afield.errorCandidate = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49036));
          // Each rule is registered before the lookup below. When the key is found, the state
          // fields come from the stored watcher; otherwise they come from the new one.
          printerAdvisor.CreateThread(afield.observerCandidate, afield);
          if (printerAdvisor._MappingAdvisor.ContainsKey(afield.observerCandidate))
          {
            ObserverListener.WatcherFieldWatcher aread2 = printerAdvisor._MappingAdvisor[afield.observerCandidate];
            rule_info.m_ReaderState = aread2.listenerCandidate;
            rule_info._BaseState = aread2.roleCandidate;
            rule_info.m_SystemState = aread2.publisherCandidate;
            rule_info.m_InstanceState = aread2.annotationCandidate;
            rule_info._ParserState = aread2.m_VisitorCandidate;
          }
          else
          {
            // _TagState is filled only on this path; when the key is already mapped, it keeps its
            // default.
            rule_info.m_ReaderState = afield.listenerCandidate;
            rule_info._ParserState = afield.m_VisitorCandidate;
            rule_info._BaseState = afield.roleCandidate;
            rule_info.m_SystemState = afield.publisherCandidate;
            rule_info.m_InstanceState = afield.annotationCandidate;
            rule_info._TagState = afield.errorCandidate;
          }
          // Drops the text from the last underscore onward, after the lookup has used the full
          // name. 'speed_2' becomes 'speed', 'a_b_c' becomes 'a_b', and a name without '_' is kept
          // as is.
          int szla = rule_info.m_RulesState.LastIndexOf('_');
          if (szla != -1)
          {
            rule_info.m_RulesState = rule_info.m_RulesState.Substring(0, szla);
          }
          string valstr_aformatter = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49010));
          string valstr_avisit = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49022));
          // The attribute that also filled m_FieldCandidate must name a FormatterStyle member; the
          // match is case-sensitive, and numeric text is also accepted. An empty or unknown value
          // throws, aborting the whole load, with the shortened name in the message.
          if (!Enum.TryParse<SpecificationSerializer.FormatterStyle>(valstr_aformatter, out rule_info.m_ExceptionState))
          {
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49178) + rule_info.m_RulesState + AnnotationAdvisorRule.AwakeSingleton(49240) + valstr_aformatter);
          }
          // The attribute behind databaseCandidate must parse as an Int32, and empty text fails as
          // well.
          if (!Int32.TryParse(valstr_avisit, out rule_info._ObjectState))
          {
            throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49262) + rule_info.m_RulesState + AnnotationAdvisorRule.AwakeSingleton(49318) + valstr_avisit);
          }
          rule_info._ComposerState = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49036));
          rule_info.m_AccountState = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49070));
          rule_info.m_PredicateState = rtn.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49092));
          spec_info.m_StrategySerializer.Add(rule_info);
        }
        printerAdvisor._ObserverAdvisor.Add(spec_info);
      }
    }
    /// <summary>
    /// Byte-keyed table in which, unlike InterruptThread, the name attribute is converted to the
    /// key and the value attribute is stored. Children missing either attribute are skipped, and
    /// later duplicates overwrite earlier ones. Any conversion failure is rethrown as a plain
    /// Exception carrying both attributes and the original message.
    /// </summary>
    private static void StartThread(XmlElement param, Dictionary<byte, string> counter)
    {
      List<XmlElement> smap = PrototypeObserverService.ExcludePublisher(param, AnnotationAdvisorRule.AwakeSingleton(49342));
      foreach (var child in smap)
      {
        var zone = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47350));
        var idval = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
        if (zone.Length == 0)
        {
          continue;
        }
        if (idval.Length == 0)
        {
          continue;
        }
        try
        {
          counter[PrototypeObserverService.RegisterSerializer(zone)] = idval;
        }
        catch (Exception ex)
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49354) + zone + AnnotationAdvisorRule.AwakeSingleton(5332) + idval + AnnotationAdvisorRule.AwakeSingleton(15610) + ex.Message);
        }
      }
    }
    /// <summary>
    /// UInt16 variant of InterruptThread that uses FindSerializer for the key; its only caller here
    /// passes no prefix and no second table.
    /// </summary>
    private static void EnableThread(XmlElement instance, Dictionary<UInt16, string> ord, string util = "", Dictionary<UInt16, string> attr2 = null)
    {
      List<XmlElement> smap = PrototypeObserverService.ExcludePublisher(instance, AnnotationAdvisorRule.AwakeSingleton(49342));
      foreach (var child in smap)
      {
        var zone = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47350));
        var idval = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
        string typestr = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49372));
        if (zone.Length == 0)
        {
          continue;
        }
        if (idval.Length == 0)
        {
          continue;
        }
        try
        {
          if (util.Length > 0 && zone.StartsWith(util))
          {
            zone = zone.Replace(util, "");
          }
          var avar = PrototypeObserverService.FindSerializer(idval);
          ord[avar] = zone;
          if (attr2 != null && !typestr.Equals(AnnotationAdvisorRule.AwakeSingleton(12890)))
          {
            attr2[avar] = zone;
          }
        }
        catch (Exception ex)
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49354) + zone + AnnotationAdvisorRule.AwakeSingleton(5332) + idval + AnnotationAdvisorRule.AwakeSingleton(15610) + ex.Message);
        }
      }
    }
    /// <summary>
    /// Most frequently used helper: it converts the value attribute to a byte key through
    /// RegisterSerializer and stores the name. The prefix test checks only the start, but Replace
    /// removes every occurrence, so with prefix 'p_' the name 'p_xp_' becomes 'x'. A second table,
    /// when given, receives the same entry unless the AwakeSingleton(49372) attribute equals
    /// AwakeSingleton(12890).
    /// </summary>
    private static void InterruptThread(XmlElement i, Dictionary<byte, string> cont, string tag = "", Dictionary<byte, string> info2 = null)
    {
      List<XmlElement> smap = PrototypeObserverService.ExcludePublisher(i, AnnotationAdvisorRule.AwakeSingleton(49342));
      foreach (var child in smap)
      {
        var zone = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47350));
        var idval = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
        string typestr = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(49372));
        if (zone.Length == 0)
        {
          continue;
        }
        if (idval.Length == 0)
        {
          continue;
        }
        try
        {
          if (tag.Length > 0 && zone.StartsWith(tag))
          {
            zone = zone.Replace(tag, "");
          }
          var avar = PrototypeObserverService.RegisterSerializer(idval);
          cont[avar] = zone;
          if (info2 != null && !typestr.Equals(AnnotationAdvisorRule.AwakeSingleton(12890)))
          {
            info2[avar] = zone;
          }
        }
        catch (Exception ex)
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49354) + zone + AnnotationAdvisorRule.AwakeSingleton(5332) + idval + AnnotationAdvisorRule.AwakeSingleton(15610) + ex.Message);
        }
      }
    }
    /// <summary>
    /// String table keyed by the name attribute; a repeated name keeps its last value.
    /// </summary>
    private static void CheckThread(XmlElement config, Dictionary<string, string> result)
    {
      List<XmlElement> smap = PrototypeObserverService.ExcludePublisher(config, AnnotationAdvisorRule.AwakeSingleton(49342));
      foreach (var child in smap)
      {
        var zone = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47350));
        var idval = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
        if (zone.Length == 0)
        {
          continue;
        }
        if (idval.Length == 0)
        {
          continue;
        }
        try
        {
          result[zone] = idval;
        }
        catch (Exception ex)
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49354) + zone + AnnotationAdvisorRule.AwakeSingleton(5332) + idval + AnnotationAdvisorRule.AwakeSingleton(15610) + ex.Message);
        }
      }
    }
    /// <summary>
    /// Reverse of CheckThread: the value attribute is the key and the name is stored, so two names
    /// sharing a value collapse into one entry.
    /// </summary>
    private static void CalculateThread(XmlElement item, Dictionary<string, string> col)
    {
      List<XmlElement> smap = PrototypeObserverService.ExcludePublisher(item, AnnotationAdvisorRule.AwakeSingleton(49342));
      foreach (var child in smap)
      {
        var zone = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47350));
        var idval = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
        if (zone.Length == 0)
        {
          continue;
        }
        if (idval.Length == 0)
        {
          continue;
        }
        try
        {
          col[idval] = zone;
        }
        catch (Exception ex)
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49354) + zone + AnnotationAdvisorRule.AwakeSingleton(5332) + idval + AnnotationAdvisorRule.AwakeSingleton(15610) + ex.Message);
        }
      }
    }
    /// <summary>
    /// Int-keyed table. Convert.ToInt32 rejects non-numeric or out-of-range values, and those
    /// failures surface through the wrapped exception.
    /// </summary>
    private static void InsertThread(XmlElement instance, Dictionary<int, string> visitor)
    {
      List<XmlElement> smap = PrototypeObserverService.ExcludePublisher(instance, AnnotationAdvisorRule.AwakeSingleton(49342));
      foreach (var child in smap)
      {
        var zone = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47350));
        var idval = child.GetAttribute(AnnotationAdvisorRule.AwakeSingleton(47360));
        if (zone.Length == 0)
        {
          continue;
        }
        if (idval.Length == 0)
        {
          continue;
        }
        try
        {
          Int32 rcode = Convert.ToInt32(idval);
          visitor[rcode] = zone;
        }
        catch (Exception ex)
        {
          throw new Exception(AnnotationAdvisorRule.AwakeSingleton(49354) + zone + AnnotationAdvisorRule.AwakeSingleton(5332) + idval + AnnotationAdvisorRule.AwakeSingleton(15610) + ex.Message);
        }
      }
    }
  }
}
