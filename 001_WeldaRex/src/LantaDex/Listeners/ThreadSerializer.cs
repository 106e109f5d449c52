/*
 * Builds one row object per entry returned by spec.SearchDatabase(), reading each entry's details
 * through a reader built from b. For each entry the constructor skips some, adds a
 * MockThreadWrapper to annotationSerializer, then fills it by one of three read paths chosen by
 * the entry's _AlgoConsumer flag and kind. When a read fails, PoolField._AuthenticationField
 * decides the outcome: the row is either kept with a fixed adapterState text or removed. The row's
 * own methods later turn its stored numbers into text.
 */
using LantaDex.Adapter;
using LantaDex.Composer;
using LantaDex.Definitions;
using LantaDex.Models;
using LantaDex.Processing;
using LantaDex.Stubs;
using LantaDex.Wrappers;
using System;
using System.Collections.Generic;
using WeldaRex.Common;
using WeldaRex.Consumers;
using WeldaRex.Helpers;
using WeldaRex.Resolver;
using WeldaRex.Services;
using WeldaRex.Watchers;

namespace LantaDex.Listeners
{
    /// <summary> 파일 수신 클래스 </summary>
    public class ThreadSerializer
    {
        /// <summary>
        /// Holds one entry's kind, its size (_HelperState) and the values read back for it. The
        /// string fields stay null unless a read path sets them, except processState, which starts
        /// as empty text.
        /// </summary>
        public class MockThreadWrapper
        {
            public AdvisorVisitor.CompositionEventState m_ConsumerState;
            public uint _HelperState;
            /// <summary>
            /// Amount read back for the entry; zero makes LoginRule and ManageRule return empty
            /// text.
            /// </summary>
            public uint _CandidateState;
            public double stateState;
            public string adapterState;
            public string paramsState;
            public string _DecoratorState;
            public string iteratorState;
            public string processState;
            //MCU recv 의 size속성을 String으로 리턴하는 메소드
            public string AwakeRule() { return Math.Round(_HelperState / 1024.0, 2).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(186152); }
            /// <summary>
            /// Formats the read amount the way AwakeRule formats the size: divided by 1024 and
            /// rounded to two places, so 1536 gives 1.5 followed by the suffix text. Zero gives
            /// empty text rather than 0.
            /// </summary>
            public string LoginRule() { if (_CandidateState == 0) return ""; else return Math.Round(_CandidateState / 1024.0, 2).ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(186152); }
            /// <summary>
            /// The guard tests the read amount, not stateState, so a row with nothing read shows
            /// empty text instead of a percentage.
            /// </summary>
            public string ManageRule()
            {
                if (_CandidateState == 0) return "";
                else return stateState.ToString() + WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(32662);
            }
            public MockThreadWrapper()
            {
                InvocationVisitorResolver.PopFilter();
                processState = "";
            }
        }
        /// <summary>
        /// Rows in entry order, complete once the constructor returns; a row whose read failed is
        /// absent unless PoolField._AuthenticationField was set.
        /// </summary>
        public List<MockThreadWrapper> annotationSerializer;
        public ThreadSerializer(AdvisorVisitor spec, LantaDex.Models.ReaderSerializer b)
        {
            InvocationVisitorResolver.PopFilter();
            annotationSerializer = new List<MockThreadWrapper>();
            AdapterPublisherDef definition = new AdapterPublisherDef(b);
            AdvisorVisitor.ConnectionPageDeSerializer[] entries = spec.SearchDatabase(); 
            foreach (AdvisorVisitor.ConnectionPageDeSerializer entry in entries)
            {
                if (!entry.SetProduct()) continue; //삭제된 파일은 skip
                // Entries of kind DSP1_DYNAMIC_CODE never get a row.
                if (entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.DSP1_DYNAMIC_CODE) continue;
                MockThreadWrapper item = new MockThreadWrapper();
                item.m_ConsumerState = entry.m_RegistryConsumer;
                item._HelperState = entry._IndexerConsumer;
                // The row is added before any read, so each catch below must remove it again when
                // it is not kept.
                annotationSerializer.Add(item);
                // Entries without _AlgoConsumer use a single resolver; both branches after this
                // one are reached only when _AlgoConsumer is true.
                if (!entry._AlgoConsumer)
                {
                    try
                    {
                        AttributeResolver resolver = definition.PushException(entry, 3000);
                        // Stores the read amount back on the entry object as well as on the row.
                        entry._RequestConsumer = resolver.FlushListener();
                        item._CandidateState = resolver.FlushListener();
                        item.adapterState = resolver.RateListener();
                        item._DecoratorState = resolver.ResetListener() == null ? "" : resolver.ResetListener().m_PredicateResolver;
                        // Read amount as a percentage of the entry size, e.g. 1536 of 2048 gives
                        // 75.
                        item.stateState = resolver.FlushListener() * 100 / entry._IndexerConsumer;
                        item.iteratorState = resolver.PushListener().ToString();
                        if (resolver.ResetListener() != null && resolver.ResetListener().accountResolver != 0)
                            item.paramsState = PrototypeObserverService.VerifyPublisher(resolver.ResetListener().accountResolver);
                    }
                    catch (System.Exception)
                    {
                        // With the flag set, the row stays with a fixed failure text; otherwise it
                        // is dropped from the list.
                        if (PoolField._AuthenticationField)
                            item.adapterState = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(714);
                        else
                            annotationSerializer.Remove(item);
                    }
                }
                else if (entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.AP_Code ||
                    entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.AP_Parameter ||
                    entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.MCU_CODE
                    )
                {
                    // Reached only for AP_Code, AP_Parameter and MCU_CODE entries with
                    // _AlgoConsumer set; their data comes back as a list of watchers that
                    // FlushPage merges into one helper.
                    try
                    {
                        List<BaseFieldWatcher> watchers = definition.MoveException(entry, 10000);
                        RepositoryField.DatabaseHelper helper = new RepositoryField.DatabaseHelper();
                        RepositoryField.FlushPage(helper, watchers);
                        item.adapterState = helper.pageHelper;
                        // This path does not refresh _RequestConsumer, so the row takes whatever
                        // value the entry already holds.
                        item._CandidateState = entry._RequestConsumer;
                        item.stateState = entry._RequestConsumer * 100 / entry._IndexerConsumer;
                        item._DecoratorState = helper.threadHelper;
                        item.iteratorState = helper.annotationHelper.ToString();
                        if (helper.roleHelper != 0)
                            item.paramsState = PrototypeObserverService.VerifyPublisher(helper.roleHelper);
                        // Only MCU_CODE rows get a status text, chosen by helper.VerifyProduct().
                        if (entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.MCU_CODE)
                            item.processState = helper.VerifyProduct() ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
                    }
                    catch (System.Exception)
                    {
                        if (PoolField._AuthenticationField)
                            item.adapterState = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(714);
                        else
                            annotationSerializer.Remove(item);
                    }

                }
                else if (entry._AlgoConsumer)
                {
                    // The test here is always true, because the first branch took every entry
                    // without _AlgoConsumer; this path covers all remaining kinds with a single
                    // watcher.
                    try
                    {
                        BaseFieldWatcher watcher = definition.ListException(entry, 3000);
                        entry._RequestConsumer = watcher.DeleteListener();
                        item.adapterState = watcher.CustomizeListener();
                        item._CandidateState = entry._RequestConsumer;
                        item._DecoratorState = watcher.m_PredicateResolver;
                        item.stateState = watcher.DeleteListener() * 100 / entry._IndexerConsumer;
                        item.iteratorState = watcher.rulesResolver.ToString();
                        if (watcher.accountResolver != 0)
                            item.paramsState = PrototypeObserverService.VerifyPublisher(watcher.accountResolver);
                        // DSP_CODE and DHA_CODE rows get a status text from
                        // watcher.RevertObserver(); other kinds keep empty text.
                        if (entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.DSP_CODE || entry.m_RegistryConsumer == AdvisorVisitor.CompositionEventState.DHA_CODE)
                        {
                            item.processState = watcher.RevertObserver() ? WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(19730) : WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(12890);
                        }
                    }
                    catch (System.Exception)
                    {
                        if (PoolField._AuthenticationField)
                            item.adapterState = WeldaRex.Rules.AnnotationAdvisorRule.AwakeSingleton(714);
                        else
                            annotationSerializer.Remove(item);
                    }
                }
            }
        }
    }
}
