/*
 * Keeps a priority queue of WriterObserverService entries keyed by their identifier string, and
 * writes numbered records to a log file. DestroyThread passes each incoming batch through filter,
 * then merges the survivors into the queue. UpdateThread hands out the highest-priority entry and
 * stamps it in two timestamp dictionaries. Those stamps let later batches skip entries that are in
 * flight or cooling down, and NewThread, SelectThread, RunThread and related methods clear or set
 * them. Queue and dictionary work runs under lock(this). VisitThread must open the record file
 * before AssetThread writes to it, and DefineThread closes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WeldaRex.Rules;
using WeldaRex.Services;

namespace LantaDex.Composer
{
    public class ConfigurationAdvisor
    {
        private int _QueueAdvisor = -50;
        public int LogoutThread() { return _QueueAdvisor; }
        public void CountThread(int row_value) { _QueueAdvisor = row_value; }
        /// <summary>
        /// Record file writer; VisitThread creates it wrapped by TextWriter.Synchronized,
        /// AssetThread writes to it, DefineThread closes it and sets it to null.
        /// </summary>
        private TextWriter prototypeAdvisor;
        /// <summary>
        /// Record counter: VisitThread resets it to 0 and AssetThread increments it before each
        /// line, so the first record after opening is numbered 1.
        /// </summary>
        private int _WriterAdvisor = 0;
        /// <summary>
        /// Exclusion list: filter drops any incoming entry whose identifier appears here;
        /// SearchThread only ever adds to it and CallThread does not clear it.
        /// </summary>
        private System.Collections.Generic.List<string> _RecordAdvisor = new List<string>();
        /// <summary>
        /// The pending queue, reordered by attrAdvisor (highest first) each time UpdateThread runs.
        /// </summary>
        private System.Collections.Generic.List<WriterObserverService> _CodeAdvisor = new List<WriterObserverService>();
        /// <summary>
        /// Identifier to the time it was handed out by UpdateThread or marked by StopThread;
        /// DestroyThread treats entries younger than 600 seconds as already present and purges
        /// older ones.
        /// </summary>
        private Dictionary<string, DateTime> proxyAdvisor = new Dictionary<string, DateTime>();
        /// <summary>
        /// Cooldown stamps: filter drops an identifier while its stamp is no older than
        /// importerAdvisor seconds and removes the stamp once it is older.
        /// </summary>
        private Dictionary<string, DateTime> m_InvocationAdvisor = new Dictionary<string, DateTime>();
        /// <summary>
        /// Short cooldown set by PostThread; filter drops the identifier for 10 seconds after the
        /// stamp.
        /// </summary>
        private Dictionary<string, DateTime> _ExporterAdvisor = new Dictionary<string, DateTime>();
        /// <summary>
        /// Cooldown length in seconds for m_InvocationAdvisor; when it is 0 or less UpdateThread
        /// records no new stamps.
        /// </summary>
        private int importerAdvisor = 300;
        /// <summary>
        /// Allow list: when non-empty, filter keeps only identifiers it contains; when empty, no
        /// identifiers are dropped by this check.
        /// </summary>
        public System.Collections.Generic.List<string> paramAdvisor = new List<string>();
        /// <summary>
        /// Static, so it applies to every instance: it adds the systemHelper column in
        /// RefHelper.ToString and a matching extra header piece in VisitThread.
        /// </summary>
        public static bool m_ClientAdvisor = false;
        /// <summary>
        /// Enables the identifier range check in filter; PublishThread sets it only after both
        /// bounds parse.
        /// </summary>
        private bool eventAdvisor = false;
        /// <summary>
        /// Lower and upper bounds, inclusive, of the range check; PublishThread keeps the lower one
        /// here and the upper one in valueAdvisor.
        /// </summary>
        private UInt64 m_ItemAdvisor = 0x0;
        private UInt64 valueAdvisor = 0x0;
        private HelperField _ProducerAdvisor = HelperField.CalculateError();

        /// <summary>
        /// One record line's fields, written by AssetThread after its sequence number.
        /// </summary>
        public class RefHelper
        {
            public string systemHelper;
            public string _StatusHelper = "";
            public string _TagHelper = "";
            public string _ProductHelper = "";
            public double m_RuleHelper = 0;
            public string _ComparatorHelper = "";
            public string m_SingletonHelper = "";
            public string _BroadcasterHelper = "";
            public string _WatcherHelper = "";
            public string _WorkerHelper = "";
            public string m_ParameterHelper = "";
            public string _ComposerHelper = "";
            public string predicateHelper = "";
            public string accountHelper = "";
            public string propertyHelper = "";
            public override string ToString()
            {
                // Joins the fields with the AwakeSingleton(5332) separator: 14 columns, or 15 when
                // m_ClientAdvisor adds systemHelper first. The last field gets no trailing
                // separator. m_RuleHelper is a double and is formatted with the current culture.
                StringBuilder builder = new StringBuilder();
            if (ConfigurationAdvisor.m_ClientAdvisor) builder.Append(systemHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_StatusHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_TagHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_ProductHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(m_RuleHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_ComparatorHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(m_SingletonHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_BroadcasterHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_WatcherHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_WorkerHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(m_ParameterHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(_ComposerHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(predicateHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(accountHelper).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                builder.Append(propertyHelper);
                return builder.ToString();
            }
        }
        
        /// <summary>
        /// Adds a non-empty identifier to the exclusion list once; a repeat is ignored without
        /// logging. A null argument passes Contains and then throws at reference.Length.
        /// </summary>
        public void SearchThread(string reference)
        {
            if (!_RecordAdvisor.Contains(reference) && reference.Length > 0)
            {
                _RecordAdvisor.Add(reference);
                _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49390) + reference);
            }
        }

        public int OrderThread() { return importerAdvisor; }
        /// <summary>
        /// Sets the cooldown length used by UpdateThread and filter. Stamps already stored are
        /// judged against the new value on the next filter pass.
        /// </summary>
        public void RestartThread(int mini)
        {
            importerAdvisor = mini;
            _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49418) + importerAdvisor.ToString());
        }
        /// <summary>
        /// Reports the number of cooldown stamps and, when there are any, up to three of the
        /// largest ages in seconds, rounded to 2 decimals. The values are sorted ascending and read
        /// from the end. Example: ages 5, 12.345 and 80 are output as 80, 12.35, 5.
        /// </summary>
        public string CompareThread()
        {
            StringBuilder builder = new StringBuilder();
            lock (this)
            {
                builder.Append(m_InvocationAdvisor.Count.ToString());
                if (m_InvocationAdvisor.Count > 0)
                {
                    builder.Append(AnnotationAdvisorRule.AwakeSingleton(3490));
                    DateTime now = DateTime.Now;
                    List<double> list = new List<double>();
                    foreach (KeyValuePair<string, DateTime> pair in m_InvocationAdvisor)
                    {
                        list.Add(Math.Round(now.Subtract(pair.Value).TotalSeconds, 2));
                    }
                    list.Sort();
                    for (int i = list.Count - 1, count = 0; i >= 0 && count < 3; i--, count++)
                    {
                        builder.Append(list[i]);
                        if (i > 0) builder.Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    }
                    builder.Append(AnnotationAdvisorRule.AwakeSingleton(3380));
                }
            }
            return builder.ToString();
        }

        public void ChangeThread() { eventAdvisor = false; }
        /// <summary>
        /// Sets the inclusive identifier range for filter from two hex strings, with the
        /// AwakeSingleton(578) text removed before parsing. The flag is cleared first, so empty
        /// input or a parse failure (logged through CompareError) leaves the range check off.
        /// Bounds are swapped if given in reverse: after the removal, 1F and 0A parse to 31 and 10,
        /// and the range becomes 10..31.
        /// </summary>
        public void PublishThread(string setup, string counter)
        {
            try
            {
                eventAdvisor = false;
                if (setup == null || setup.Trim().Length == 0) return;
                if (counter == null || counter.Trim().Length == 0) return;
                m_ItemAdvisor = Convert.ToUInt64(setup.Replace(AnnotationAdvisorRule.AwakeSingleton(578), ""), 16);
                valueAdvisor = Convert.ToUInt64(counter.Replace(AnnotationAdvisorRule.AwakeSingleton(578), ""), 16);
                eventAdvisor = true;
                if (m_ItemAdvisor > valueAdvisor)
                {
                    UInt64 item = m_ItemAdvisor;
                    m_ItemAdvisor = valueAdvisor;
                    valueAdvisor = item;
                }
                _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49456) + m_ItemAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(3580) + valueAdvisor.ToString());
            }
            catch (Exception ex)
            {
                _ProducerAdvisor.CompareError(ex);
            }
        }

        /// <summary>
        /// Removes rejected entries from the caller's list in place, in this order: exclusion list,
        /// allow list, identifier range, cooldown, short cooldown. The loop runs from the end so
        /// RemoveAt never shifts an index not yet visited.
        /// </summary>
        private void filter(System.Collections.Generic.List<WriterObserverService> list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                WriterObserverService item = list[i];
                if (_RecordAdvisor.Contains(item._IdentifierAdvisor))
                {
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49488) + item._IdentifierAdvisor);
                    list.RemoveAt(i);
                    continue;
                }
                if (paramAdvisor.Count > 0)
                {
                    if (!paramAdvisor.Contains(item._IdentifierAdvisor))
                    {
                        _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49518) + item._IdentifierAdvisor);
                        list.RemoveAt(i);
                        continue;
                    }
                }
                if (eventAdvisor)
                {
                    // When the range check is on, an identifier that does not parse as hex throws
                    // out of filter and DestroyThread; range rejections are not logged.
                    UInt64 SerialNumber = Convert.ToUInt64(item._IdentifierAdvisor.Replace(AnnotationAdvisorRule.AwakeSingleton(578), ""), 16);
                    if (SerialNumber < m_ItemAdvisor || SerialNumber > valueAdvisor)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                }
                if (m_InvocationAdvisor.ContainsKey(item._IdentifierAdvisor))
                {
                    DateTime dt1 = m_InvocationAdvisor[item._IdentifierAdvisor];
                    TimeSpan ts = DateTime.Now.Subtract(dt1);
                    // A stamp older than the cooldown is deleted and the entry kept, so the stamp
                    // is checked at most once after it expires. A younger stamp drops the entry
                    // and logs its age.
                    if (ts.TotalSeconds > importerAdvisor)
                    {
                        m_InvocationAdvisor.Remove(item._IdentifierAdvisor);
                        _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49556) + item._IdentifierAdvisor);
                    }
                    else
                    {
                        list.RemoveAt(i);
                        _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49594) + item._IdentifierAdvisor + AnnotationAdvisorRule.AwakeSingleton(49628) + ts.TotalSeconds.ToString());
                        continue;
                    }

                }
                if (_ExporterAdvisor.ContainsKey(item._IdentifierAdvisor))
                {
                    DateTime dt1 = _ExporterAdvisor[item._IdentifierAdvisor];
                    TimeSpan ts = DateTime.Now.Subtract(dt1);
                    // Same expire-or-drop rule as above, with a fixed 10-second window for stamps
                    // made by PostThread.
                    if (ts.TotalSeconds > 10)
                    {
                        _ExporterAdvisor.Remove(item._IdentifierAdvisor);
                        _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49644) + item._IdentifierAdvisor);
                    }
                    else
                    {
                        list.RemoveAt(i);
                        _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49704) + item._IdentifierAdvisor + AnnotationAdvisorRule.AwakeSingleton(49628) + ts.TotalSeconds.ToString());
                        continue;
                    }

                }
            }
        }


        /// <summary>
        /// Empties the queue and returns every entry in its current order, without filtering and
        /// without setting any stamps.
        /// </summary>
        public List<WriterObserverService> ReflectThread()
        {
            List<WriterObserverService> result = new List<WriterObserverService>();
            lock (this)
            {
                result.AddRange(_CodeAdvisor);
                _CodeAdvisor.Clear();
            }
            return result;
        }

        /// <summary>
        /// Returns a list holding at most one entry: the highest attrAdvisor after sorting.
        /// List.Sort is not stable, so entries with equal priority may come out in any order. The
        /// entry is stamped as in flight, and it also gets a cooldown stamp when importerAdvisor is
        /// positive.
        /// </summary>
        public List<WriterObserverService> UpdateThread()
        {
            List<WriterObserverService> result = new List<WriterObserverService>();
            lock (this)
            {
                _CodeAdvisor.Sort(delegate (WriterObserverService x, WriterObserverService y) { return y.attrAdvisor - x.attrAdvisor; });
                for (int i = 0; i < _CodeAdvisor.Count; i++)
                {
                    WriterObserverService ws = _CodeAdvisor[i];
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49756) + i.ToString() + AnnotationAdvisorRule.AwakeSingleton(4034) + ws._IdentifierAdvisor + AnnotationAdvisorRule.AwakeSingleton(49794) + ws.attrAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
                    
                }

                if (_CodeAdvisor.Count > 0)
                {
                    WriterObserverService ws = _CodeAdvisor[0];
                    result.Add(ws);
                    _CodeAdvisor.RemoveAt(0);
                    proxyAdvisor[ws._IdentifierAdvisor] = DateTime.Now;    
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49802) + ws._IdentifierAdvisor);
                    if (importerAdvisor > 0)
                    {
                        if (m_InvocationAdvisor.ContainsKey(ws._IdentifierAdvisor))
                        {
                            _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49826) + ws._IdentifierAdvisor);
                        }
                        // An existing cooldown stamp is kept, not refreshed, so the cooldown still
                        // counts from the first hand-out.
                        if (!m_InvocationAdvisor.ContainsKey(ws._IdentifierAdvisor))
                        {
                            m_InvocationAdvisor[ws._IdentifierAdvisor] = DateTime.Now;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Merges a batch into the queue under the lock: filter first, then stop if nothing is
        /// left.
        /// </summary>
        public void DestroyThread(System.Collections.Generic.List<WriterObserverService> setup)
        {
            lock (this)
            {
                filter(setup);

                if (setup.Count == 0) return;

                
                // Identifiers treated as already present are those queued now plus those handed
                // out within the last 600 seconds.
                System.Collections.Generic.List<string> exist = new List<string>();
                foreach (WriterObserverService ws in _CodeAdvisor)
                {
                    exist.Add(ws._IdentifierAdvisor);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49854) + ws._IdentifierAdvisor + AnnotationAdvisorRule.AwakeSingleton(49794) + ws.attrAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
                }
                
                // Stale keys are collected first and removed after the loop, because removing from
                // a Dictionary while enumerating it throws.
                System.Collections.Generic.List<string> removes = new List<string>();
                foreach (KeyValuePair<string, DateTime> pair in proxyAdvisor)
                {
                    if (DateTime.Now.Subtract(pair.Value).TotalSeconds > 600)
                    {
                        removes.Add(pair.Key);
                        continue;
                    }
                    else
                    {
                        exist.Add(pair.Key);
                        _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49876) + pair.Key);
                    }
                }
                
                foreach (string key in removes)
                {
                    if (proxyAdvisor.ContainsKey(key))
                    {
                        proxyAdvisor.Remove(key);
                    }
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49898) + key);
                }
                System.Collections.Generic.List<string> adds = new List<string>();
                // Example: queue has A with priority 5, and B was handed out 30 seconds ago. An
                // incoming batch A(7), B(3), C(1), C(2) sets A's priority to 7, skips B (present
                // but not queued, so nothing to update), appends C(1) and skips the later C(2) as
                // a duplicate in the batch.
                foreach (WriterObserverService ws in setup)
                {
                    if (adds.Contains(ws._IdentifierAdvisor))
                    {
                        continue;
                    }
                    if (exist.Contains(ws._IdentifierAdvisor))
                    {
                        foreach (WriterObserverService temp in _CodeAdvisor)
                        {
                            if (!temp._IdentifierAdvisor.Equals(ws._IdentifierAdvisor))
                            {
                                continue;
                            }
                            if (temp.attrAdvisor != ws.attrAdvisor)
                            {
                                _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(35706) + temp._IdentifierAdvisor + AnnotationAdvisorRule.AwakeSingleton(49938) + temp.attrAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(49980) + ws.attrAdvisor.ToString() + AnnotationAdvisorRule.AwakeSingleton(15762));
                                temp.attrAdvisor = ws.attrAdvisor;
                            }
                            break;
                        }
                        continue;
                    }
                    _CodeAdvisor.Add(ws);
                    adds.Add(ws._IdentifierAdvisor);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(49996) + ws._IdentifierAdvisor);
                }
            }
        }

        /// <summary>
        /// Clears the allow list, queue, in-flight stamps and both cooldowns. The exclusion list
        /// and the identifier range stay as they are.
        /// </summary>
        public void CallThread()
        {
            lock (this)
            {
                paramAdvisor.Clear();
                _CodeAdvisor.Clear();
                proxyAdvisor.Clear();
                m_InvocationAdvisor.Clear();
                _ExporterAdvisor.Clear();
            }
        }
        /// <summary>
        /// Starts a new record file. It resets queue state through CallThread and the record
        /// counter, closes any earlier writer, and opens a file whose name includes the current
        /// time formatted with AwakeSingleton(1760). The given lines are written first, then a
        /// header line. This local _ProducerAdvisor hides the field for the rest of the method.
        /// </summary>
        public void VisitThread(System.Collections.Generic.List<string> item)
        {
            HelperField _ProducerAdvisor = HelperField.CalculateError();
            _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50032));
            if (!Directory.Exists(AnnotationAdvisorRule.AwakeSingleton(50060)))
            {
                Directory.CreateDirectory(AnnotationAdvisorRule.AwakeSingleton(50060));
            }
            CallThread();
            _WriterAdvisor = 0;
            string file = AnnotationAdvisorRule.AwakeSingleton(50076) + DateTime.Now.ToString(AnnotationAdvisorRule.AwakeSingleton(1760)) + AnnotationAdvisorRule.AwakeSingleton(50102);
            if (prototypeAdvisor != null)
            {
                prototypeAdvisor.Close();
            }
            // StreamWriter(path) overwrites a file that already exists; the Synchronized wrapper
            // serializes concurrent WriteLine and Flush calls from AssetThread.
            prototypeAdvisor = new StreamWriter(file);
            prototypeAdvisor = TextWriter.Synchronized(prototypeAdvisor);
            foreach (string temp in item)
            {
                prototypeAdvisor.WriteLine(temp);
            }
            StringBuilder builder = new StringBuilder();
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50114));
            // Applies the same flag that adds the systemHelper column in RefHelper.ToString.
            if (m_ClientAdvisor) builder.Append(AnnotationAdvisorRule.AwakeSingleton(50124));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50136));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50160));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50180));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50194));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50216));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50234));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50262));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50290));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50320));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50350));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50390));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50418));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50446));
            builder.Append(AnnotationAdvisorRule.AwakeSingleton(50474));
            prototypeAdvisor.WriteLine(builder.ToString());
            prototypeAdvisor.Flush();
        }
        /// <summary>
        /// Clears the in-flight stamp for one identifier, so the next DestroyThread no longer
        /// treats it as present.
        /// </summary>
        public void NewThread(string asset)
        {
            lock (this)
            {
                if (proxyAdvisor.ContainsKey(asset))
                {
                    proxyAdvisor.Remove(asset);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50490) + asset);
                }
            }
        }
        /// <summary>
        /// Stamps the entry so that filter drops its identifier from incoming batches for the next
        /// 10 seconds.
        /// </summary>
        public void PostThread(WriterObserverService asset)
        {
            lock (this)
            {
                _ExporterAdvisor[asset._IdentifierAdvisor] = DateTime.Now;
                _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50524) + asset._IdentifierAdvisor);
            }
        }
        /// <summary>
        /// Puts an entry back in the queue with its in-flight and cooldown stamps cleared. Being
        /// first after Insert(0) does not make it the next one handed out, because UpdateThread
        /// sorts by attrAdvisor before taking index 0.
        /// </summary>
        public void RunThread(WriterObserverService setup)
        {
            lock (this)
            {
                if (proxyAdvisor.ContainsKey(setup._IdentifierAdvisor))
                {
                    proxyAdvisor.Remove(setup._IdentifierAdvisor);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50576) + setup._IdentifierAdvisor);
                }
                _CodeAdvisor.Insert(0, setup);
                _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50608) + setup._IdentifierAdvisor);
                if (m_InvocationAdvisor.ContainsKey(setup._IdentifierAdvisor))
                {
                    m_InvocationAdvisor.Remove(setup._IdentifierAdvisor);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50650) + setup._IdentifierAdvisor);
                }
            }
        }

        /// <summary>
        /// Clears both the in-flight stamp and the cooldown for one identifier, leaving the short
        /// cooldown and the queue untouched.
        /// </summary>
        public void SelectThread(string param)
        {
            lock (this)
            {
                if (proxyAdvisor.ContainsKey(param))
                {
                    proxyAdvisor.Remove(param);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50690) + param);
                }

                if (m_InvocationAdvisor.ContainsKey(param))
                {
                    m_InvocationAdvisor.Remove(param);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50724) + param);
                }
            }
        }
        /// <summary>
        /// Marks an identifier as in flight without queuing it; DestroyThread then skips it for up
        /// to 600 seconds.
        /// </summary>
        public void StopThread(string spec)
        {
            lock (this)
            {
                proxyAdvisor[spec] = DateTime.Now;
            }
        }
        /// <summary>
        /// Starts or restarts the cooldown from now, overwriting any earlier stamp, unlike
        /// UpdateThread.
        /// </summary>
        public void ConcatThread(string reference)
        {
            lock (this)
            {
                m_InvocationAdvisor[reference] = DateTime.Now;
                _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50762) + reference);
            }
        }
        public void InitThread(string def)
        {
            lock (this)
            {
                if (m_InvocationAdvisor.ContainsKey(def))
                {
                    m_InvocationAdvisor.Remove(def);
                    _ProducerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(50810) + def);
                }
            }
        }
        /// <summary>
        /// Writes one numbered record line and releases the record's identifier (_TagHelper) from
        /// the in-flight stamps. When _ComparatorHelper matches either of two fixed strings, it
        /// also clears the cooldown. VisitThread must have opened the file first; after
        /// DefineThread or before any VisitThread, the writer is null and the write throws.
        /// </summary>
        public void AssetThread(RefHelper spec)
        {
            _WriterAdvisor++;
            NewThread(spec._TagHelper);
            if (spec._ComparatorHelper.Equals(AnnotationAdvisorRule.AwakeSingleton(15784)) || spec._ComparatorHelper.Equals(AnnotationAdvisorRule.AwakeSingleton(50864)))
            {
                InitThread(spec._TagHelper);
            }

            StringBuilder buf = new StringBuilder();
            buf.Append(_WriterAdvisor).Append(AnnotationAdvisorRule.AwakeSingleton(5332));

            buf.Append(spec.ToString());
            prototypeAdvisor.WriteLine(buf.ToString());
            prototypeAdvisor.Flush();
        }


        /// <summary>
        /// Closes the record file and sets the writer to null, so a second call does nothing and
        /// AssetThread needs a new VisitThread.
        /// </summary>
        public void DefineThread()
        {
            if (prototypeAdvisor != null)
            {
                prototypeAdvisor.Close();
                prototypeAdvisor = null;
            }
        }

        /// <summary>
        /// Parses two fixed hex strings the same way PublishThread does, removing the
        /// AwakeSingleton(578) text, and prints each value to the console with the
        /// AwakeSingleton(2022) format string.
        /// </summary>
        public static void InvokeThread()
        {
            string client = AnnotationAdvisorRule.AwakeSingleton(50876);
            string server = AnnotationAdvisorRule.AwakeSingleton(50914);
            Console.WriteLine(Convert.ToUInt64(client.Replace(AnnotationAdvisorRule.AwakeSingleton(578), ""), 16).ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
            Console.WriteLine(Convert.ToUInt64(server.Replace(AnnotationAdvisorRule.AwakeSingleton(578), ""), 16).ToString(AnnotationAdvisorRule.AwakeSingleton(2022)));
        }

    }
}
