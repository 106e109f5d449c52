/*
 * Keeps a priority queue of ResolverWorkerFilter entries keyed by _DefinitionStub and decides
 * which incoming entries may join it. CountInterceptor passes each new batch through filter
 * (exclusion list, optional allow list, optional hex range, then two time-based cooldowns) and
 * queues only keys not already queued or recently taken. RemoveInterceptor hands out the entry
 * with the highest m_AccountStub and stamps its key in the _TagStub and _AuthenticationStub
 * timestamp maps, which the small Exporter methods later clear or refresh. A second strand writes
 * results to a text file: RevertInterceptor resets the queue state and opens the file with a
 * header line, PopExporter appends one numbered SingletonIndexer row per call, and WriteExporter
 * closes it. Every access to the queue and the three timestamp maps happens under lock(this).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using LantaDex.Adapter;

using WeldaRex.Filter;

namespace LantaDex.Visitors
{
    public class SetterIssuerVisitor
    {
        /// <summary>
        /// Result row written by PopExporter; the constructor sets every field to an empty string
        /// or 0.0 except _MerchantIndexer, which stays null until a caller sets it.
        /// </summary>
        public class SingletonIndexer
        {
            public string _MerchantIndexer;
            public string m_ListenerIndexer;
            public string m_ComparatorIndexer;
            public string _PublisherIndexer;
            public double _PrototypeIndexer;
            public string _ObjectIndexer;
            public string m_ObserverIndexer;

            public string m_AttrIndexer;
            public string candidateIndexer;
            public string m_CollectionIndexer;
            public string _QueueIndexer;
            public string configIndexer;
            public string m_WriterIndexer;
            public string initializerIndexer;
            public string m_ManagerIndexer;

            /// <summary>
            /// Joins the fields in declaration order with the ConnectDatabase(6312) string between
            /// them and none after the last.
            /// </summary>
            public override string ToString()
            {
                StringBuilder output = new StringBuilder();
                // _MerchantIndexer and its following string are written only while the static
                // _ExceptionStub flag is set; RevertInterceptor adds an extra part to its header
                // line under the same flag, which keeps the two in step.
                if (_ExceptionStub) output.Append(_MerchantIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(m_ListenerIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(m_ComparatorIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(_PublisherIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(_PrototypeIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(_ObjectIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(m_ObserverIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));

                output.Append(m_AttrIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(candidateIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(m_CollectionIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(_QueueIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(configIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(m_WriterIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(initializerIndexer).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                output.Append(m_ManagerIndexer);

                return output.ToString();
            }

            public SingletonIndexer()
            {
                WeldaRex.Common.ReaderProduct.FlushInitializer();
                m_ListenerIndexer = "";
                m_ComparatorIndexer = "";
                _PublisherIndexer = "";
                _PrototypeIndexer = 0.0;
                _ObjectIndexer = "";
                m_ObserverIndexer = "";

                m_AttrIndexer = "";
                candidateIndexer = "";
                m_CollectionIndexer = "";
                _QueueIndexer = "";
                configIndexer = "";
                m_WriterIndexer = "";
                initializerIndexer = "";
                m_ManagerIndexer = "";
            }
        }

        /// <summary>
        /// Output file writer: opened by RevertInterceptor, written by PopExporter, closed by
        /// WriteExporter, so PopExporter throws on null if called before RevertInterceptor.
        /// </summary>
        TextWriter predicateStub;
        /// <summary>
        /// Row counter for the output file: RevertInterceptor resets it to 0 and PopExporter
        /// increments it before writing, so the first row is numbered 1.
        /// </summary>
        int m_ContainerStub;
        /// <summary>
        /// Static, so it is shared by every instance and changes the row and header layout for all
        /// of them.
        /// </summary>
        public static bool _ExceptionStub;
        /// <summary>
        /// Exclusion list filled by ConcatInterceptor; filter drops any entry whose key is here,
        /// and SelectInterceptor does not clear it.
        /// </summary>
        List<string> consumerStub;
        /// <summary>
        /// Optional allow list: while it is non-empty, filter keeps only entries whose key appears
        /// in it.
        /// </summary>
        public List<string> m_RepositoryStub;
        /// <summary>
        /// The queue; its order matters only after RemoveInterceptor sorts it by m_AccountStub.
        /// </summary>
        List<WeldaRex.Filter.ResolverWorkerFilter> m_InvocationStub;
        /// <summary>
        /// Key to the time it was taken or marked; a stamp younger than 600 seconds stops
        /// CountInterceptor from queuing that key again.
        /// </summary>
        Dictionary<string, DateTime> _TagStub;
        /// <summary>
        /// Key to the time it was taken; a stamp younger than factoryStub seconds makes filter drop
        /// the key, and StartInterceptor reports the stamps' ages.
        /// </summary>
        Dictionary<string, DateTime> _AuthenticationStub;
        /// <summary>
        /// Key to the time RestartExporter was called for it; makes filter drop the key for 10
        /// seconds.
        /// </summary>
        Dictionary<string, DateTime> paramsStub;
        /// <summary>
        /// Cooldown in seconds for _AuthenticationStub, 300 by default; a value of 0 or less stops
        /// RemoveInterceptor from adding new stamps there.
        /// </summary>
        int factoryStub;
        /// <summary>
        /// Read and written only through InterruptExporter and CallExporter.
        /// </summary>
        int m_RecordStub;

        /// <summary>
        /// When true, filter also requires each key's hex value to lie between m_InstanceStub and
        /// annotationStub, both inclusive.
        /// </summary>
        bool _FilterStub;
        ulong m_InstanceStub;
        ulong annotationStub;


        ContextMessage serviceStub;
        public int InterruptExporter()
        {
            return m_RecordStub;
        }
        public void CallExporter(int key_start)
        {
            m_RecordStub = key_start;
        }

        /// <summary>
        /// Starts with an empty queue, no filters, no open file, the range check off and a
        /// 300-second cooldown.
        /// </summary>
        public SetterIssuerVisitor()
        {
            WeldaRex.Common.ReaderProduct.FlushInitializer();
            predicateStub = null;
            m_ContainerStub = 0;
            consumerStub = new List<string>();
            m_InvocationStub = new List<WeldaRex.Filter.ResolverWorkerFilter>();
            _TagStub = new Dictionary<string, DateTime>();
            _AuthenticationStub = new Dictionary<string, DateTime>();
            paramsStub = new Dictionary<string, DateTime>();
            factoryStub = 300;
            m_RepositoryStub = new List<string>();
            m_RecordStub = -50;
            _FilterStub = false;
            m_InstanceStub = 0;
            annotationStub = 0;

            serviceStub = ContextMessage.PostConnection();
        }
        /// <summary>
        /// Adds a key to the exclusion list once; empty keys and repeats are ignored. Takes no
        /// lock.
        /// </summary>
        public void ConcatInterceptor(string key)
        {
            if (!consumerStub.Contains(key) && key.Length > 0)
            {
                consumerStub.Add(key);
                serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49742) + key);
            }
        }

        /// <summary>
        /// filter compares each stored stamp against the current value, so a new cooldown applies
        /// at once to stamps already recorded, not only to new ones.
        /// </summary>
        public void ResolveExporter(int flags_ident)
        {
            factoryStub = flags_ident;
            serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49770) + factoryStub.ToString());
        }
        public int PushExporter()
        {
            return factoryStub;
        }
        /// <summary>
        /// Reports the number of cooldown stamps and, when there are any, the ages in seconds of
        /// the three oldest, largest first and rounded to two decimals, between the
        /// ConnectDatabase(3946) and ConnectDatabase(3836) strings. Ages 5, 40, 12 and 90 are
        /// reported as 90, 40, 12.
        /// </summary>
        public string StartInterceptor()
        {
            StringBuilder msgs = new StringBuilder();
            lock (this)
            {
                msgs.Append(_AuthenticationStub.Count.ToString());

                if (_AuthenticationStub.Count > 0)
                {
                    msgs.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(3946));

                    // One reference time for the whole loop, so every age is measured from the
                    // same instant.
                    DateTime tm = DateTime.Now;
                    List<double> tmarray = new List<double>();
                    foreach (KeyValuePair<string, DateTime> val in _AuthenticationStub)
                    {

                        tmarray.Add( Math.Round( tm.Subtract(val.Value).TotalSeconds, 2) );
                    }
                    tmarray.Sort();
                    int cnt = 0;
                    // The list is ascending, so walking from its end yields the largest ages
                    // first; cnt stops the walk after three.
                    for( int x=tmarray.Count-1; x>=0 && cnt<3; x--)
                    {
                        msgs.Append(tmarray[x]);
                        if (x>0) msgs.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
                        cnt++;
                    }

                    msgs.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(3836));
                }
            }

            return msgs.ToString();
        }

        /// <summary>
        /// Turns the range check off but keeps the stored bounds.
        /// </summary>
        public void CheckInterceptor()
        {
            _FilterStub = false;
        }
        /// <summary>
        /// Reads two hex bounds, after removing every ConnectDatabase(578) string, and turns the
        /// range check on. The check is switched off first, so a blank argument or a failed parse
        /// (logged through PatchConnection) leaves it off.
        /// </summary>
        public void OrderInterceptor(string res, string cfg)
        {
            try
            {
                _FilterStub = false;
                if (res == null || res.Trim().Length == 0) return;
                if (cfg == null || cfg.Trim().Length == 0) return;
                m_InstanceStub = Convert.ToUInt64(res.Replace(WeldaRex.Common.CallbackProduct.ConnectDatabase(578),""),16);
                annotationStub = Convert.ToUInt64(cfg.Replace(WeldaRex.Common.CallbackProduct.ConnectDatabase(578),""), 16);
                _FilterStub = true;
                // Orders the bounds whatever order they came in: res giving 0x20 and cfg giving
                // 0x10 yields the range 16 to 32.
                if (m_InstanceStub > annotationStub)
                {
                    ulong tmp = m_InstanceStub;
                    m_InstanceStub = annotationStub;
                    annotationStub = tmp;
                }
                serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49808) + m_InstanceStub.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(4130) + annotationStub.ToString());
            }
            catch (Exception ex)
            {
                serviceStub.PatchConnection(ex);
            }
        }

        /// <summary>
        /// Removes, in place from the caller's list, each entry that may not be queued, checking in
        /// order: exclusion list, allow list, hex range, factoryStub cooldown, 10-second cooldown.
        /// An expired stamp is deleted as a side effect, so the key passes this check now and
        /// later. Called only from CountInterceptor, under its lock.
        /// </summary>
        private void filter(List<WeldaRex.Filter.ResolverWorkerFilter> list)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been checked yet.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                WeldaRex.Filter.ResolverWorkerFilter item = list[i];

                if (consumerStub.Contains(item._DefinitionStub))
                {
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49840) + item._DefinitionStub);
                    list.RemoveAt(i); continue;
                }
                if (m_RepositoryStub.Count > 0)
                {
                    if (!m_RepositoryStub.Contains(item._DefinitionStub))
                    {
                        serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49870) + item._DefinitionStub);
                        list.RemoveAt(i);
                        continue;
                    }
                }

                if (_FilterStub)
                {
                    // The key is parsed the same way as the bounds; a key that is not hex once
                    // those strings are removed makes Convert.ToUInt64 throw, and the exception
                    // leaves CountInterceptor.
                    ulong val = Convert.ToUInt64( item._DefinitionStub.Replace(WeldaRex.Common.CallbackProduct.ConnectDatabase(578),""), 16 );

                    if (val < m_InstanceStub || val > annotationStub)
                    {
                        list.RemoveAt(i); continue;
                    }
                }

                if (_AuthenticationStub.ContainsKey(item._DefinitionStub))
                {
                    DateTime dtm = _AuthenticationStub[item._DefinitionStub];
                    TimeSpan span = DateTime.Now.Subtract(dtm);
                    // With factoryStub 300, a stamp 120 seconds old blocks the key, while one 301
                    // seconds old is deleted and the entry goes on to the next check.
                    if (span.TotalSeconds > factoryStub)
                    {
                        _AuthenticationStub.Remove(item._DefinitionStub);
                        serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49908) + item._DefinitionStub);
                    }
                    else
                    {
                        list.RemoveAt(i);
                        serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49946) + item._DefinitionStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(49980) + span.TotalSeconds.ToString());
                        continue;
                    }
                }
                if (paramsStub.ContainsKey(item._DefinitionStub))
                {
                    DateTime dtm = paramsStub[item._DefinitionStub];
                    TimeSpan span = DateTime.Now.Subtract(dtm);
                    // Fixed 10-second window, independent of factoryStub.
                    if (span.TotalSeconds > 10)
                    {
                        paramsStub.Remove(item._DefinitionStub);
                        serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(49996) + item._DefinitionStub);
                    }
                    else
                    {
                        list.RemoveAt(i);
                        serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50056) + item._DefinitionStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(49980) + span.TotalSeconds.ToString());
                        continue;
                    }
                }


            }
        }
        /// <summary>
        /// Drains the whole queue in its current order. Unlike RemoveInterceptor it sets no stamps,
        /// so the keys can be queued again at once.
        /// </summary>
        public List<WeldaRex.Filter.ResolverWorkerFilter> InstantiateInterceptor()
        {
            List<WeldaRex.Filter.ResolverWorkerFilter> output = new List<WeldaRex.Filter.ResolverWorkerFilter>();
            lock (this)
            {
                output.AddRange(m_InvocationStub);
                m_InvocationStub.Clear();
            }
            return output;
        }
        /// <summary>
        /// Returns a list holding at most one entry: the queued entry with the highest
        /// m_AccountStub, removed from the queue.
        /// </summary>
        public List<WeldaRex.Filter.ResolverWorkerFilter> RemoveInterceptor()
        {
            List<WeldaRex.Filter.ResolverWorkerFilter> output = new List<WeldaRex.Filter.ResolverWorkerFilter>();
            lock (this)
            {
                m_InvocationStub.Sort(delegate(WeldaRex.Filter.ResolverWorkerFilter x, WeldaRex.Filter.ResolverWorkerFilter y)
                {
                    // Sorts in descending order; both shorts are promoted to int, so the
                    // difference cannot overflow. Priorities 5, 9 and 2 sort to 9, 5, 2 and the
                    // entry with 9 is taken. List.Sort is not stable, so equal priorities come out
                    // in no fixed order.
                    return (y.m_AccountStub - x.m_AccountStub);
                });
                for (int i = 0; i < m_InvocationStub.Count; i++)
                {
                    WeldaRex.Filter.ResolverWorkerFilter item = m_InvocationStub[i];
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50108) + i.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(4434) + item._DefinitionStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(50146) + item.m_AccountStub.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(14952));
                }


                if (m_InvocationStub.Count > 0)
                {
                    WeldaRex.Filter.ResolverWorkerFilter item = m_InvocationStub[0];
                    output.Add(item);
                    m_InvocationStub.RemoveAt(0);
                    // This stamp keeps CountInterceptor from queuing the key again for 600 seconds
                    // unless ConnectExporter, DefineExporter, PrepareExporter or PopExporter
                    // removes it first.
                    _TagStub[item._DefinitionStub] = DateTime.Now;

                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50154) + item._DefinitionStub);

                    if (factoryStub > 0)
                    {
                        if (_AuthenticationStub.ContainsKey(item._DefinitionStub))
                        {
                            serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50178) + item._DefinitionStub);
                        }
                        // An existing stamp is kept, so the cooldown runs from the earlier stamp,
                        // not from this take.
                        if (!_AuthenticationStub.ContainsKey(item._DefinitionStub))
                        {
                            _AuthenticationStub[item._DefinitionStub] = DateTime.Now;
                        }
                    }
                }

            }

            return output;
        }

        /// <summary>
        /// Merges a new batch into the queue. The caller's list is filtered in place, so afterwards
        /// it shows which entries passed filter.
        /// </summary>
        public void CountInterceptor(List<WeldaRex.Filter.ResolverWorkerFilter> i)
        {
            lock (this)
            {
                filter(i);

                if (i.Count == 0) return;

                // Keys counted as present: every queued key plus each _TagStub key stamped within
                // the last 600 seconds.
                List<string> existing_stubs = new List<string>();
                
                foreach (WeldaRex.Filter.ResolverWorkerFilter item in m_InvocationStub)
                {
                    existing_stubs.Add(item._DefinitionStub);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50206) + item._DefinitionStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(50146) + item.m_AccountStub.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(14952));
                }
                // Stale stamps are collected and removed after the loop, because a Dictionary
                // cannot be changed while it is being enumerated.
                List<string> del_list = new List<string>();
                foreach (KeyValuePair<string, DateTime> pairs in _TagStub)
                {
                    if (DateTime.Now.Subtract(pairs.Value).TotalSeconds > 600)
                    {
                        del_list.Add(pairs.Key);
                    }
                    else
                    {
                        existing_stubs.Add(pairs.Key);
                        serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50228) + pairs.Key);
                    }
                }


                foreach (string item in del_list)
                {
                    if (_TagStub.ContainsKey(item))
                    {
                        _TagStub.Remove(item);
                    }
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50250) + item);
                }


                List<string> new_items = new List<string>();
                foreach (WeldaRex.Filter.ResolverWorkerFilter item in i)
                {
                    // Only the first entry for a key in one batch is considered; later ones are
                    // skipped.
                    if (new_items.Contains(item._DefinitionStub))
                    {
                        continue;
                    }
                    // A present key is never queued again. If it is in the queue with a different
                    // m_AccountStub, the queued entry takes the new priority. If it is only
                    // stamped in _TagStub, the inner loop finds no match and the entry is dropped.
                    if (existing_stubs.Contains(item._DefinitionStub))
                    {
                        foreach (WeldaRex.Filter.ResolverWorkerFilter item1 in m_InvocationStub)
                        {
                            if (!item1._DefinitionStub.Equals(item._DefinitionStub))
                            {
                                continue;
                            }
                            if (item1.m_AccountStub != item.m_AccountStub)
                            {
                                serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(35634) + item1._DefinitionStub + WeldaRex.Common.CallbackProduct.ConnectDatabase(50290) + item1.m_AccountStub.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(50332) + item.m_AccountStub.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(14952));
                                item1.m_AccountStub = item.m_AccountStub;
                            }
                            break;

                        }
                        continue;
                    }
                    m_InvocationStub.Add(item);
                    new_items.Add(item._DefinitionStub);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50348) + item._DefinitionStub);
                }
            }
        }

        /// <summary>
        /// Clears the queue, the allow list and all three timestamp maps; the exclusion list, the
        /// range settings and the cooldown length are kept.
        /// </summary>
        public void SelectInterceptor()
        {

            lock (this)
            {
                m_RepositoryStub.Clear();
                m_InvocationStub.Clear();
                _TagStub.Clear();
                _AuthenticationStub.Clear();
                paramsStub.Clear();
            }
        }


        /// <summary>
        /// Starts a new output file. It makes sure the ConnectDatabase(50412) directory exists,
        /// resets queue state and the row counter, and closes any open writer. It then opens a file
        /// whose name contains the current time, writes each string in reference on its own line,
        /// writes one header line and flushes.
        /// </summary>
        public void RevertInterceptor(List<string> reference)
        {
            ContextMessage _stub = ContextMessage.PostConnection();
            _stub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50384));

            if (!Directory.Exists(WeldaRex.Common.CallbackProduct.ConnectDatabase(50412)))
            {
                Directory.CreateDirectory(WeldaRex.Common.CallbackProduct.ConnectDatabase(50412));
            }

            SelectInterceptor();

            m_ContainerStub = 0;
            string filename = WeldaRex.Common.CallbackProduct.ConnectDatabase(50428) + DateTime.Now.ToString(WeldaRex.Common.CallbackProduct.ConnectDatabase(1940)) + WeldaRex.Common.CallbackProduct.ConnectDatabase(50454);
            if (predicateStub != null)
            {
                predicateStub.Close();
            }
            // StreamWriter(string) overwrites an existing file with the same name.
            predicateStub = new StreamWriter(filename);
            // The synchronized wrapper serializes WriteLine calls, because PopExporter writes
            // without taking a lock.
            predicateStub = TextWriter.Synchronized(predicateStub);

            foreach (string str in reference)
            {
                predicateStub.WriteLine(str);
            }

            StringBuilder output = new StringBuilder();
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50466));
            // SingletonIndexer.ToString adds _MerchantIndexer under the same flag, so this
            // optional part keeps the header and the rows in step.
            if (_ExceptionStub) output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50476));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50488));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50512));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50532));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50546));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50568));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50586));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50614));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50642));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50672));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50702));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50742));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50770));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50798));
            output.Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(50826));

            predicateStub.WriteLine(output.ToString());

            predicateStub.Flush();
        }

        /// <summary>
        /// Drops the _TagStub stamp for a key, so CountInterceptor may queue that key again at
        /// once.
        /// </summary>
        public void ConnectExporter(string setup)
        {
            lock (this)
            {
                if (_TagStub.ContainsKey(setup))
                {
                    _TagStub.Remove(setup);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50842) + setup);
                }
            }
        }
        /// <summary>
        /// Blocks the entry's key in filter for the next 10 seconds; calling it again restarts the
        /// 10 seconds.
        /// </summary>
        public void RestartExporter(WeldaRex.Filter.ResolverWorkerFilter instance)
        {
            lock (this)
            {
                paramsStub[instance._DefinitionStub] = DateTime.Now;
                serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50876) + instance._DefinitionStub);
            }
        }
        /// <summary>
        /// Puts an entry at the head of the queue and clears both of its stamps. The head position
        /// lasts only until RemoveInterceptor sorts, so the entry is taken next only if no queued
        /// entry outranks it. A key that is already queued is not removed first, so the queue can
        /// then hold that key twice.
        /// </summary>
        public void DefineExporter(WeldaRex.Filter.ResolverWorkerFilter init)
        {
            lock (this)
            {
                if (_TagStub.ContainsKey(init._DefinitionStub))
                {
                    _TagStub.Remove(init._DefinitionStub);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50928) + init._DefinitionStub);
                }
                m_InvocationStub.Insert(0, init);
                serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(50960) + init._DefinitionStub);
                if (_AuthenticationStub.ContainsKey(init._DefinitionStub))
                {
                    _AuthenticationStub.Remove(init._DefinitionStub);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(51002) + init._DefinitionStub);
                }
            }
        }
        /// <summary>
        /// Clears both stamps for a key without queuing anything, so the key can pass filter and
        /// CountInterceptor at once.
        /// </summary>
        public void PrepareExporter(string asset)
        {
            lock (this)
            {
                if (_TagStub.ContainsKey(asset))
                {
                    _TagStub.Remove(asset);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(51042) + asset);
                }
                if (_AuthenticationStub.ContainsKey(asset))
                {
                    _AuthenticationStub.Remove(asset);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(51076) + asset);
                }
            }
        }

        /// <summary>
        /// Marks a key as just taken, so CountInterceptor ignores it for 600 seconds; nothing is
        /// logged.
        /// </summary>
        public void RunExporter(string param)
        {
            lock (this)
            {
                _TagStub[param] = DateTime.Now;
            }
        }
        /// <summary>
        /// Starts or restarts the factoryStub cooldown from now, overwriting any earlier stamp,
        /// unlike RemoveInterceptor, which keeps it.
        /// </summary>
        public void DestroyExporter(string reference)
        {
            lock (this)
            {
                _AuthenticationStub[reference] = DateTime.Now;
                serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(51114) + reference);
            }
        }
        /// <summary>
        /// Ends a key's factoryStub cooldown early.
        /// </summary>
        public void FindExporter(string last)
        {
            lock (this)
            {
                if (_AuthenticationStub.ContainsKey(last))
                {
                    _AuthenticationStub.Remove(last);
                    serviceStub.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(51162) + last);
                }
            }
        }

        /// <summary>
        /// Records one result. The row number is advanced, the _TagStub stamp for
        /// m_ComparatorIndexer is cleared, and when _ObjectIndexer equals one of two fixed strings
        /// the cooldown stamp is cleared too. The row is written as the counter followed by
        /// info.ToString(). _ObjectIndexer must not be null.
        /// </summary>
        public void PopExporter(SetterIssuerVisitor.SingletonIndexer info)
        {
            m_ContainerStub++;
            ConnectExporter(info.m_ComparatorIndexer);
            if (info._ObjectIndexer.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(14974)) || info._ObjectIndexer.Equals(WeldaRex.Common.CallbackProduct.ConnectDatabase(51216)))
            {
                FindExporter(info.m_ComparatorIndexer);
            }
            StringBuilder output = new StringBuilder();
            output.Append(m_ContainerStub).Append(WeldaRex.Common.CallbackProduct.ConnectDatabase(6312));
            output.Append(info.ToString());

            predicateStub.WriteLine(output.ToString());
            predicateStub.Flush();
        }
        /// <summary>
        /// Setting the field to null makes a second call do nothing and stops RevertInterceptor
        /// from closing the same writer again.
        /// </summary>
        public void WriteExporter()
        {
            if (predicateStub != null)
            {
                predicateStub.Close();
                predicateStub = null;
            }
        }

        /// <summary>
        /// Prints two fixed hex strings as numbers, parsed the same way as the range bounds and
        /// formatted with the ConnectDatabase(2202) format string.
        /// </summary>
        public static void CalculateExporter()
        {
            string str1 = WeldaRex.Common.CallbackProduct.ConnectDatabase(51228);
            string str2 = WeldaRex.Common.CallbackProduct.ConnectDatabase(51266);

            Console.WriteLine(Convert.ToUInt64(str1.Replace(WeldaRex.Common.CallbackProduct.ConnectDatabase(578), ""), 16).ToString(WeldaRex.Common.CallbackProduct.ConnectDatabase(2202)));
            Console.WriteLine(Convert.ToUInt64(str2.Replace(WeldaRex.Common.CallbackProduct.ConnectDatabase(578), ""), 16).ToString(WeldaRex.Common.CallbackProduct.ConnectDatabase(2202)));
        }
    }
}
