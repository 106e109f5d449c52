/*
 * Keeps an in-memory index of metadata entries, grouped under keys built from a reference string,
 * a system byte and a tag byte, and uses it to pick a file for a requested entry. The path-taking
 * constructor fills the index from an XML document: its item elements give the keys, and their
 * nested hash elements become the entries. CreateCandidate adds or overwrites entries later.
 * SortCandidate is the resolving entry point: SetupHelper finds the key, with two fallback key
 * forms, and tries an exact match whose file exists under the NewHelper() directory. Failing that,
 * it approximates through AddHelper by exchange value and flags, or through SetCandidate by the
 * first field. Lookups return and mutate the stored entry objects themselves, and VerifyCandidate
 * deletes directory files that no entry names.
 */
using System.Xml;
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using WeldaRex.Consumers;
using WeldaRex.Rules;
using LantaDex.Listeners;
using Connections = LantaDex.Connections;

namespace WeldaRex.Services
{
    public class GetterListener
    {
        /// <summary>
        /// Index from a "ref_system_tag" key to the entries filed under it, the same form
        /// WorkerFieldWatcher.AssetProduct builds (ref "X", system 3, tag 7 gives "X_3_7"). The
        /// lists hold the entry objects themselves, so changes made through lookups show up here.
        /// </summary>
        private Dictionary<String, List<WorkerFieldWatcher>> strategyListener;
        /// <summary>
        /// Day stamp in yyyyMMdd form, taken once at construction. CreateCandidate writes it as the
        /// date of entries it adds without one and of entries it overwrites through the field
        /// match, so an instance kept past midnight still stamps its construction day.
        /// </summary>
        private String m_CallbackListener;
        /// <summary>
        /// Logger from HelperField.CalculateError(), used for the duplicate and path-lookup
        /// messages.
        /// </summary>
        private HelperField m_MockListener;
        /// <summary>
        /// Source path given to the path constructor, or "" from the default one; RegisterHelper
        /// passes it on together with the ToString dump.
        /// </summary>
        private string _PrinterListener;

        /// <summary>
        /// Starts with an empty index, so entries arrive only through CreateCandidate.
        /// </summary>
        public GetterListener()
        {
            strategyListener = new Dictionary<String, List<WorkerFieldWatcher>>();
            m_CallbackListener = DateTime.Now.ToString("yyyyMMdd");
            m_MockListener = HelperField.CalculateError();
            _PrinterListener = "";
        }

        /// <summary>
        /// Loads the index from def when that file exists; a missing file leaves an empty index
        /// rather than raising an error.
        /// </summary>
        public GetterListener(String def)
        {
            strategyListener = new Dictionary<String, List<WorkerFieldWatcher>>();
            m_CallbackListener = DateTime.Now.ToString("yyyyMMdd");
            m_MockListener = HelperField.CalculateError();
            _PrinterListener = "";

            _PrinterListener = def;

            if (File.Exists(def) == false)
                return;

            XmlDocument xmlDoc = new XmlDocument();

            // Paths ending in ".xml" are not loaded directly: the text RevertSerializer returns
            // for the path is parsed instead, while any other name goes straight to
            // XmlDocument.Load.
            if (def.EndsWith(".xml"))
            {
                string xml = PrototypeObserverService.RevertSerializer(def);
                xmlDoc.LoadXml(xml);
            }
            else
            {
                xmlDoc.Load(def);
            }

            XmlElement root = xmlDoc.DocumentElement;

            // GetElementsByTagName matches item elements at any depth below the root, not only its
            // direct children.
            XmlNodeList nodes = root.GetElementsByTagName("item");
            if (nodes != null)
            {
                foreach (XmlNode n in nodes)
                {
                    if ((n is XmlElement) == false)
                        continue;

                    XmlElement node = (XmlElement)n;

                    String refMetadata = node.GetAttribute("Reference");
                    // System and tag go through RegisterSerializer, the same conversion
                    // WriteCandidate applies, so the key and its entries agree on these parts.
                    byte system = PrototypeObserverService.RegisterSerializer(node.GetAttribute("system"));
                    byte tag = PrototypeObserverService.RegisterSerializer(node.GetAttribute("tag"));
                    // An empty or absent Reference attribute (GetAttribute gives "") falls back to
                    // the text of procListener for the key; the entries built by WriteCandidate
                    // still keep the attribute as read.
                    if (refMetadata.Length == 0)
                        refMetadata = ReaderConsumerListener.procListener.ToString();
                    String key = refMetadata + "_" + system + "_" + tag;
                    // A fresh list replaces any earlier one under the same key, so when two item
                    // elements share reference, system and tag, only the later item's hash entries
                    // remain.
                    strategyListener[key] = new List<WorkerFieldWatcher>();
                    // WriteCandidate appends into the list just created here, so it must run after
                    // this assignment.
                    WriteCandidate(key, node);
                }
            }
        }

        public void ConnectHelper()
        {
            // Empties the index; a VerifyCandidate call made afterwards finds no linked names and
            // deletes every non-special file in the directory.
            strategyListener.Clear();
        }

        /// <summary>
        /// Returns the newest date string among all entries. Sorting is descending by string
        /// comparison of m_WorkerCandidate, which for yyyyMMdd stamps follows calendar order.
        /// Entries with an empty date sort last, and an empty index returns "". The sort acts on
        /// the flattened list, so the index lists keep their order.
        /// </summary>
        public string ComputeHelper()
        {
            List<WorkerFieldWatcher> list = FindHelper();
            list.Sort(delegate(WorkerFieldWatcher x, WorkerFieldWatcher y)
            {
                return (y.m_WorkerCandidate.CompareTo(x.m_WorkerCandidate));
            });

            if (list.Count > 0)
                return list[0].m_WorkerCandidate;
            else
                return "";
        }

        /// <summary>
        /// Flattens every list of the index into a new list; the list is new, but its items are the
        /// stored entries.
        /// </summary>
        public List<GetterListener.WorkerFieldWatcher> FindHelper()
        {
            List<WorkerFieldWatcher> list = new List<WorkerFieldWatcher>();
            foreach (KeyValuePair<String, List<WorkerFieldWatcher>> kp in strategyListener)
            {
                list.AddRange(kp.Value);
            }

            return list;
        }

        public void RegisterHelper()
        {
            // Hands PreparePublisher the source path together with the ToString dump, which checks
            // file existence for every entry while it is built.
            PrototypeObserverService.PreparePublisher(_PrinterListener, this.ToString());
        }

        /// <summary>
        /// Reports whether asset duplicates an entry already filed under its key and, if so, copies
        /// that entry's filename into asset. Two entries match when exchange and symbol are both
        /// non-empty and equal, or when the first two fields are non-empty and all three fields are
        /// equal; the third may be empty on both sides. An absent key or no match returns false and
        /// leaves asset untouched.
        /// </summary>
        public bool PrintHelper(WorkerFieldWatcher asset)
        {
            //CHECK FOR DUPLICATE ENTRIES
            String key = asset.AssetProduct();

            if (strategyListener.ContainsKey(key))
            {
                List<WorkerFieldWatcher> col = strategyListener[key];
                foreach (WorkerFieldWatcher mdr in col)
                {
                    //FUTURES MAP: EXCHANGE -> (SYMBOL)
                    //OPTIONS MAP: EXCHANGE -> (SYMBOL/RIGHT/STRIKE/EXPIRY) 
                    //STOCK MAP: EXCHANGE -> (SYMBOL)
                    if (asset.broadcasterCandidate.Length > 0 && asset.watcherCandidate.Length > 0 &&
                        asset.broadcasterCandidate.Equals(mdr.broadcasterCandidate) &&
                        asset.watcherCandidate.Equals(mdr.watcherCandidate))
                    {
                        asset._ComposerCandidate = mdr._ComposerCandidate;
                        return true;
                    }

                    if (asset._RuleCandidate.Length > 0 && asset.m_ComparatorCandidate.Length > 0 &&
                        (mdr._RuleCandidate.Equals(asset._RuleCandidate)) &&
                         (mdr.m_ComparatorCandidate.Equals(asset.m_ComparatorCandidate)) &&
                         (mdr.m_SingletonCandidate.Equals(asset.m_SingletonCandidate)))
                    {
                        asset._ComposerCandidate = mdr._ComposerCandidate;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the entry for key, mutating key as it goes. When its AssetProduct is not in the
        /// index, it tries the resolver-database reference and then a hashed reference; each
        /// fallback rewrites key.m_RefCandidate or key.tagCandidate. The exception thrown when all
        /// fail reports those rewritten values. The list found is then searched for an exact match
        /// whose file exists. Failing that, a non-empty exchange sends the search to AddHelper, a
        /// non-empty first field to SetCandidate, and anything else returns null.
        /// </summary>
        public WorkerFieldWatcher SetupHelper(WorkerFieldWatcher key)
        {
            //USE IT IF NotNull, ELSE approximate with key's fields
            String def = key.AssetProduct();

            if (strategyListener.ContainsKey(def) == false)
            {
                // Fallback Handling: Unknown system occurs when subscribing to X on Y, however X isnt registered in the index.
                if (key.m_RefCandidate.Equals(ReaderConsumerListener._AdvisorDatabase.ToString()))
                {
                    // Example: if the resolver's text is "R" and the request has system 3 and tag
                    // 7, the retried key is "R_3_7".
                    def = ReaderConsumerListener.m_ResolverDatabase.ToString() + "_" + key.m_SystemCandidate.ToString() + "_" + key.tagCandidate.ToString();
                    key.m_RefCandidate = ReaderConsumerListener.m_ResolverDatabase.ToString();
                }
                // we didnt register a refMetadata key using enum field, maybe user used a custom hashing for refMetadata values
                if (strategyListener.ContainsKey(def) == false)
                {
                    // The reference is reduced to a byte through RegisterSerializer, and the tag
                    // is recomputed by ReadException from that byte; both changes stay on key even
                    // if this form is also absent.
                    byte hashValue = PrototypeObserverService.RegisterSerializer(key.m_RefCandidate);
                    key.tagCandidate = ProcConsumer.ReadException(hashValue, key.tagCandidate);
                    def = hashValue.ToString() + "_" + key.m_SystemCandidate.ToString() + "_" + key.tagCandidate.ToString();
                }

                // Data Quality
                if (strategyListener.ContainsKey(def) == false)
                {
                    throw new Exception("GetterListener._FieldMetadata does not contain metadata for '" + key.m_RefCandidate + "." + key.m_SystemCandidate.ToString("D2").PadLeft(2, '0') + "." + key.tagCandidate.ToString("D2").PadLeft(2, '0'));
                }
            }


            List<WorkerFieldWatcher> lst = strategyListener[def];
            //ByKey as first priority, then by refMetadata->code->correlation approxes
            foreach (WorkerFieldWatcher qry in lst)
            {
                if (key.broadcasterCandidate.Length > 0 && key.watcherCandidate.Length > 0 &&
                    key.broadcasterCandidate.Equals(qry.broadcasterCandidate) &&
                    key.watcherCandidate.Equals(qry.watcherCandidate))
                {
                    // The filename is copied into key before the file check, so a match whose file
                    // is missing still leaves that filename on key while the loop continues.
                    key._ComposerCandidate = qry._ComposerCandidate;
                    // Files are looked up as NewHelper() followed directly by the stored filename,
                    // with no separator added between them.
                    if (File.Exists(Connections.GlobalListener.NewHelper() + qry._ComposerCandidate))
                    {
                        return qry;
                    }
                }

                if (key._RuleCandidate.Length > 0 && key.m_ComparatorCandidate.Length > 0 &&
                    (key._RuleCandidate.Equals(qry._RuleCandidate)) &&
                     (key.m_ComparatorCandidate.Equals(qry.m_ComparatorCandidate)) &&
                     (key.m_SingletonCandidate.Equals(qry.m_SingletonCandidate)))
                {
                    key._ComposerCandidate = qry._ComposerCandidate;
                    if (File.Exists(Connections.GlobalListener.NewHelper() + qry._ComposerCandidate))
                    {
                        return qry;
                    }
                }
            }

            // Only reached when no exact match has an existing file; an exchange-based request
            // takes precedence over a field-based one.
            if (key.broadcasterCandidate.Length > 0)
            {
                return AddHelper(key, lst);
            }
            else if (key._RuleCandidate.Length > 0)
            {
                return SetCandidate(key, lst);
            }
            else
                return null;
        }

        /// <summary>
        /// Picks the entry of ord whose InstantiateSerializer value of exchange is nearest to
        /// param's, then checks its flags against param.parameterCandidate. Example: param value
        /// 105 against entries 100 and 108 gives differences 5 and -3, so 108 wins; ties keep the
        /// earlier entry, and a difference of 0 stops the scan at once. The returned entry is a
        /// stored one and may have its flags, template text or symbol overwritten here.
        /// </summary>
        private WorkerFieldWatcher AddHelper(WorkerFieldWatcher param, List<WorkerFieldWatcher> ord)
        {
            List<WorkerFieldWatcher> similarEntries = new List<WorkerFieldWatcher>();
            long currMin = Int64.MaxValue;
            WorkerFieldWatcher best = null;
            string fileTemplate = "";
            byte fields = 0;
            string path = "";
            foreach (WorkerFieldWatcher mdr in ord)
            {
                // Entries accepted by both RestartException checks are gathered as fallbacks;
                // because of the early break, entries after an exact exchange match are never
                // gathered.
                if (ProcConsumer.RestartException(param.broadcasterCandidate, mdr.broadcasterCandidate) &&
                    ProcConsumer.RestartException(param.watcherCandidate, mdr.watcherCandidate))
                {
                    similarEntries.Add(mdr);
                }

                // The absolute difference is compared strictly against the best so far, so the
                // first entry at the smallest distance is kept.
                Int64 inc = (Int64)(PrototypeObserverService.InstantiateSerializer(param.broadcasterCandidate) - PrototypeObserverService.InstantiateSerializer(mdr.broadcasterCandidate));
                if (inc == 0)
                {
                    best = mdr;
                    break;
                }
                if (Math.Abs(inc) < currMin)
                {
                    best = mdr;
                    currMin = Math.Abs(inc);
                }
            }

            if (best == null)
                return null;

            // Check whether the template we selected has the fields we requested at param
            fileTemplate = PrototypeObserverService.RevertSerializer(Connections.GlobalListener.NewHelper() + best._ComposerCandidate);
            best.m_PredicateCandidate = fileTemplate;
            fields = CancelCandidate(fileTemplate);
            if (fields == param.parameterCandidate)
            {
                best.parameterCandidate = fields;
                return best;
            }
            else
            {
                // Check whether we can find ANY file with the wanted fields
                path = ContainerListener.CloneCandidate(param.parameterCandidate);
                if (File.Exists(path))
                {
                    best.parameterCandidate = fields;
                    best.m_AccountCandidate = PrototypeObserverService.RevertSerializer(path);
                    return best;
                }
                else
                {
                    // No file with the wanted fields exists
                    // Load an already unserialized template
                    similarEntries.Sort(delegate(WorkerFieldWatcher x, WorkerFieldWatcher y)
                    {
                        return (y.m_WorkerCandidate.CompareTo(x.m_WorkerCandidate));
                    });
                    // With no similar entries, the chosen entry is returned even though its flags
                    // differ from the request; null comes back only when the similar entries and
                    // the same-reference lists both lack a file with the requested flags.
                    if (similarEntries.Count > 0)
                    {
                        bool found = FillHelper(param.parameterCandidate, similarEntries, best);
                        if (found == false)
                        {
                            // Second pass over every list whose key starts with param's reference.
                            // This is a prefix test, so reference "AB" also matches keys such as
                            // "ABC_3_7".
                            foreach (KeyValuePair<String, List<WorkerFieldWatcher>> kp in strategyListener)
                            {
                                if (!(kp.Key.StartsWith(param.m_RefCandidate)))
                                    continue;
                                found = FillHelper(param.parameterCandidate, kp.Value, best);
                                if (found == true)
                                    break;
                            }
                        }

                        if (found == false)
                        {
                            return null;
                        }
                    }
                    return best;
                }
            }
        }

        /// <summary>
        /// Walks col in order and takes the first entry whose file text carries flags equal to
        /// indexOf_value, copying those flags, that entry's symbol and the file text into template.
        /// Returns false with template unchanged when none matches. Every entry's file is read and
        /// parsed, so one whose text is not XML makes CancelCandidate throw.
        /// </summary>
        private bool FillHelper(byte indexOf_value, List<WorkerFieldWatcher> col, WorkerFieldWatcher template)
        {
            foreach (WorkerFieldWatcher mdr in col)
            {
                string path = PrototypeObserverService.RevertSerializer(Connections.GlobalListener.NewHelper() + mdr._ComposerCandidate);
                byte fields = CancelCandidate(path);

                if (fields == indexOf_value)
                {
                    template.parameterCandidate = fields;
                    template.watcherCandidate = mdr.watcherCandidate;
                    template.m_AccountCandidate = path;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks an entry by flags. An entry with exactly the same exchange and the requested flags
        /// is returned at once. Otherwise the gathered similar entries are tried newest date first,
        /// and if none has the requested flags, the newest is written to the console and returned
        /// with its flags unchanged. Returns null when nothing was gathered; a flag match sets
        /// parameterCandidate on the stored object.
        /// </summary>
        private WorkerFieldWatcher RevertHelper(WorkerFieldWatcher config, List<WorkerFieldWatcher> result)
        {
            List<WorkerFieldWatcher> str = new List<WorkerFieldWatcher>();
            foreach (WorkerFieldWatcher mdr in result)
            {
                if (ProcConsumer.RestartException(config.broadcasterCandidate, mdr.broadcasterCandidate) &&
                    ProcConsumer.RestartException(config.watcherCandidate, mdr.watcherCandidate))
                {
                    str.Add(mdr);
                }
                if (config.broadcasterCandidate.Equals(mdr.broadcasterCandidate))
                {
                    //check whether primary key matches
                    string pth1 = PrototypeObserverService.RevertSerializer(Connections.GlobalListener.NewHelper() + mdr._ComposerCandidate);
                    byte flags1 = CancelCandidate(pth1);
                    if (flags1 == config.parameterCandidate)
                    {
                        mdr.parameterCandidate = flags1;
                        return mdr;
                    }
                }
            }

            str.Sort(delegate(WorkerFieldWatcher x, WorkerFieldWatcher y)
            {
                return (y.m_WorkerCandidate.CompareTo(x.m_WorkerCandidate));
            });
            if (str.Count > 0)
            {
                foreach (WorkerFieldWatcher mdr in str)
                {
                    string pth1 = PrototypeObserverService.RevertSerializer(Connections.GlobalListener.NewHelper() + mdr._ComposerCandidate);
                    byte flags1 = CancelCandidate(pth1);
                    if (flags1 == config.parameterCandidate)
                    {
                        mdr.parameterCandidate = flags1;
                        return mdr;
                    }
                }
                Console.WriteLine(str[0]);
                return str[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Treats spec as XML text, not a path: it parses it, takes the contract_descriptor element
        /// that PushPublisher finds from the root, and converts its flags attribute to a byte with
        /// RegisterSerializer, echoing the value to the console. Text that is not well-formed XML
        /// makes LoadXml throw an XmlException.
        /// </summary>
        private byte CancelCandidate(String spec)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(spec);
            XmlElement cmpt = PrototypeObserverService.PushPublisher(xml.DocumentElement, "contract_descriptor");
            byte flags = PrototypeObserverService.RegisterSerializer(cmpt.GetAttribute("flags"));
            Console.WriteLine("verifyFlags get " + flags);
            return flags;
        }

        /// <summary>
        /// Finds stored entries whose first field, cut at ".xml", agrees with the request's, and
        /// returns the newest whose file exists under NewHelper(). Returns null when none agrees or
        /// no agreeing entry's file exists.
        /// </summary>
        private WorkerFieldWatcher SetCandidate(WorkerFieldWatcher request, List<WorkerFieldWatcher> selection)
        {
            String path = request.DefineProduct();
            m_MockListener.log("verifyMetadata_futures_options file path " + path);

            List<WorkerFieldWatcher> similarEntries = new List<WorkerFieldWatcher>();
            foreach (WorkerFieldWatcher mdr in selection)
            {
                string pth1 = mdr.DefineProduct();
                // FindException depends only on the request path, so every entry of one request is
                // compared the same way: approximately through PrepareCandidate, or by exact
                // string equality.
                if (ProcConsumer.FindException(path)) // Allow approximated files
                {
                    if (PrepareCandidate(path, pth1))
                        similarEntries.Add(mdr);
                }
                else
                {
                    if (mdr.DefineProduct().Equals(path))
                    {
                        similarEntries.Add(mdr);
                    }
                }
            }

            // Descending string order on the date puts the newest yyyyMMdd stamp first.
            similarEntries.Sort(delegate(WorkerFieldWatcher x, WorkerFieldWatcher y)
            {
                return (y.m_WorkerCandidate.CompareTo(x.m_WorkerCandidate));
            });
            if (similarEntries.Count > 0)
            {
                foreach (WorkerFieldWatcher mdr in similarEntries)
                {
                    m_MockListener.log("checking for file " + mdr._ComposerCandidate);
                    if (File.Exists(Connections.GlobalListener.NewHelper() + mdr._ComposerCandidate))
                    {
                        return mdr;
                    }
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Approximate match on dot-separated parts: both strings must split into exactly six parts
        /// and agree on the first two. For example, "A.B.c.d.e.f" matches "A.B.x.y.z.w", while
        /// "A.B.c" matches nothing because it has three parts.
        /// </summary>
        private Boolean PrepareCandidate(String init, String reg)
        {
            string[] bits1 = init.Split('.');
            string[] bits2 = reg.Split('.');

            if (bits1.Length == 6 && bits2.Length == 6)
            {
                return bits1[0] == bits2[0] && bits1[1] == bits2[1];
            }

            return false;
        }

        /// <summary>
        /// Returns SetupHelper's entry or throws, so callers never receive null; SetupHelper itself
        /// also throws when no key form is indexed. The message shows system and tag as two digits
        /// (3 and 7 become "03.07"), then exchange and symbol when an exchange was given, else the
        /// three fields, using the values left on request after SetupHelper's rewrites.
        /// </summary>
        public WorkerFieldWatcher SortCandidate(WorkerFieldWatcher request)
        {
            WorkerFieldWatcher mdr = SetupHelper(request);

            if (mdr != null)
                return mdr;
            else
            {
                if (request.broadcasterCandidate.Length > 0)
                {
                    throw new Exception("MetaDataResolver:: Couldnt find metadata entry for "
                                        + request.m_SystemCandidate.ToString("D2") + "."
                                        + request.tagCandidate.ToString("D2") + " "
                                        + request.broadcasterCandidate + " " + request.watcherCandidate);
                }
                else
                {
                    throw new Exception("MetaDataResolver:: Couldnt find metadata entry for "
                                        + request.m_SystemCandidate.ToString("D2") + "."
                                        + request.tagCandidate.ToString("D2") + " "
                                        + request._RuleCandidate + " " + request.m_ComparatorCandidate + " "
                                        + request.m_SingletonCandidate);
                }
            }
        }

        /// <summary>
        /// Turns each hash element under visitor into one entry: key parts, baseURL and
        /// symbolPrefix come from the item element, the rest from the hash element. GetAttribute
        /// yields "" for an absent attribute, so loaded string fields are never null;
        /// parameterCandidate keeps its default 9 and m_AccountCandidate stays null. The hash
        /// search also reaches any depth below visitor.
        /// </summary>
        private void WriteCandidate(String key, XmlElement visitor)
        {
            XmlNodeList nodes = visitor.GetElementsByTagName("hash");
            if (nodes != null)
            {
                foreach (XmlNode n in nodes)
                {
                    if ((n is XmlElement) == false)
                        continue;

                    XmlElement node = (XmlElement)n;

                    WorkerFieldWatcher mdr = new WorkerFieldWatcher();
                    mdr.m_RefCandidate = visitor.GetAttribute("Reference");
                    mdr.m_SystemCandidate = PrototypeObserverService.RegisterSerializer(visitor.GetAttribute("system"));
                    mdr.tagCandidate = PrototypeObserverService.RegisterSerializer(visitor.GetAttribute("tag"));
                    mdr.statusCandidate = visitor.GetAttribute("baseURL");
                    mdr._ProductCandidate = visitor.GetAttribute("symbolPrefix");

                    mdr.broadcasterCandidate = node.GetAttribute("exchange");
                    mdr.watcherCandidate = node.GetAttribute("symbol");

                    mdr._RuleCandidate = node.GetAttribute("reserved");
                    mdr.m_ComparatorCandidate = node.GetAttribute("isin");
                    mdr.m_SingletonCandidate = node.GetAttribute("expiry");
                    mdr._ComposerCandidate = node.GetAttribute("filename");
                    mdr.m_WorkerCandidate = node.GetAttribute("date");
                    mdr.m_PropertyCandidate = node.GetAttribute("remote");

                    // The list under key must already exist; the constructor creates it just
                    // before calling here.
                    strategyListener[key].Add(mdr);
                }
            }
        }

        /// <summary>
        /// Adds first to the index or, when it duplicates a stored entry by the same two rules
        /// PrintHelper uses, copies its filename and remote value onto that entry instead. A
        /// non-zero system or a non-zero tag is enough to pass the check below.
        /// </summary>
        public void CreateCandidate(WorkerFieldWatcher first)
        {
            if (first.m_SystemCandidate == 0 && first.tagCandidate == 0)
                throw new Exception("Metadata doesnt contain contract code and api correlation.");

            //check for duplicate metadata entries
            String key = first.AssetProduct();

            if (strategyListener.ContainsKey(key) == false)
            {
                strategyListener[key] = new List<WorkerFieldWatcher>();
            }
            List<WorkerFieldWatcher> lst = strategyListener[key];
            foreach (WorkerFieldWatcher mdr in lst)
            {
                if (first.broadcasterCandidate.Length > 0 && first.watcherCandidate.Length > 0 &&
                    mdr.broadcasterCandidate.Equals(first.broadcasterCandidate) &&
                    mdr.watcherCandidate.Equals(first.watcherCandidate))
                {
                    m_MockListener.log("GetterListener.addRequestMetadata found duplicated key " + mdr.ToString() + " overwriting with " + first._ComposerCandidate);
                    mdr._ComposerCandidate = first._ComposerCandidate;
                    mdr.m_PropertyCandidate = first.m_PropertyCandidate;
                    // An exchange/symbol duplicate takes first's date, whereas a field duplicate
                    // below gets the construction-day stamp instead.
                    mdr.m_WorkerCandidate = first.m_WorkerCandidate;
                    return;
                }

                if (first._RuleCandidate.Length > 0 && first.m_ComparatorCandidate.Length > 0 &&
                    (mdr._RuleCandidate.Equals(first._RuleCandidate)) &&
                     (mdr.m_ComparatorCandidate.Equals(first.m_ComparatorCandidate)) &&
                     (mdr.m_SingletonCandidate.Equals(first.m_SingletonCandidate)))
                {
                    m_MockListener.log("GetterListener.addRequestMetadata found duplicated key " + mdr.ToString() + " overwriting with " + first._ComposerCandidate);
                    mdr._ComposerCandidate = first._ComposerCandidate;
                    mdr.m_PropertyCandidate = first.m_PropertyCandidate;
                    mdr.m_WorkerCandidate = m_CallbackListener;
                    return;
                }
            }

            // first itself is stored, not a copy, so later changes the caller makes to it change
            // the index; its date is filled afterwards on the same object.
            strategyListener[key].Add(first);

            //trick: var implies source file is updated today.
            if (first.m_WorkerCandidate.Length == 0)
            {
                first.m_WorkerCandidate = m_CallbackListener;
            }
        }

        public Dictionary<int, string> PatchCandidate()
        {
            Dictionary<int, string> wow = new Dictionary<int, string>();

            foreach (KeyValuePair<String, List<WorkerFieldWatcher>> kp in strategyListener)
            {
                if (kp.Value.Count == 0)
                    continue;

                foreach (WorkerFieldWatcher mdr in kp.Value)
                {
                    String file = Connections.GlobalListener.NewHelper() + mdr._ComposerCandidate;
                    if (File.Exists(file) == false)
                        continue;

                    string val = mdr._ComposerCandidate;
                    if (val.EndsWith(".xml") == false)
                        continue;

                    //remove ".xml"
                    val = val.Substring(0, val.Length - ".xml".Length);
                    int slashpos = val.LastIndexOf('\\');
                    if (slashpos == -1)
                        continue;

                    val = val.Substring(slashpos + 1);
                    int dotpos = val.IndexOf('@');
                    if (dotpos == -1)
                        continue;
                    string value = val.Substring(dotpos + 1);
                    // Replace removes every occurrence of "rbox_", not only a leading one.
                    string name = val.Substring(0, dotpos).Replace("rbox_", "");
                    // Convert.ToInt32 throws a FormatException when the text after '@' is not a
                    // whole number, which ends the whole call.
                    wow[Convert.ToInt32(value)] = name;
                }
            }

            return wow;
        }

        /// <summary>
        /// Deletes files in the RunHelper() directory that no indexed entry names, sparing names
        /// that begin with "$$", "isin" or "error_". Only the top directory is listed. Each listed
        /// path has NewHelper()'s length cut off its front before the lookup, so paths from
        /// RunHelper() must begin with the NewHelper() text; the comparison with stored filenames
        /// is case-sensitive.
        /// </summary>
        public void VerifyCandidate()
        {
            List<String> fileNames = new List<String>();
            foreach (KeyValuePair<String, List<WorkerFieldWatcher>> kp in strategyListener)
            {
                if (kp.Value.Count == 0)
                    continue;

                foreach (WorkerFieldWatcher mdr in kp.Value)
                {
                    fileNames.Add(mdr._ComposerCandidate);
                }
            }

            string[] lines = Directory.GetFiles(Connections.GlobalListener.RunHelper());

            foreach (String line in lines)
            {
                String cmp = line.Substring(Connections.GlobalListener.NewHelper().Length);
                //file linked directly?
                if (fileNames.Contains(cmp))
                    continue;

                //it`s a special file?
                FileInfo finfo = new FileInfo(line);
                if (finfo.Name.StartsWith("$$"))
                    continue;

                if (finfo.Name.StartsWith("isin"))
                    continue;

                if (finfo.Name.StartsWith("error_"))
                    continue;

                //delete obsolete xml file
                File.Delete(line);
            }
        }

        /// <summary>
        /// One header per non-empty key, taken from its first entry, then one line per entry whose
        /// file exists, leaving out empty identifying fields; entries with missing files do not
        /// appear at all.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strbld = new StringBuilder();
            strbld.Append("verifyMetadata ***********************************").Append(Environment.NewLine);
            strbld.Append("verifyMetadata container contents:").Append(Environment.NewLine);
            foreach (KeyValuePair<String, List<WorkerFieldWatcher>> kp in strategyListener)
            {
                if (kp.Value.Count == 0)
                    continue;

                WorkerFieldWatcher mdr = kp.Value[0];
                strbld.Append("[").Append(mdr.m_RefCandidate)
                        .Append(" / ").Append(mdr.m_SystemCandidate.ToString("D2"))
                        .Append(".").Append(mdr.tagCandidate.ToString("D2"))
                        .Append(" / base").Append(mdr.statusCandidate)
                        .Append(" / path").Append(mdr._ProductCandidate)
                        .Append("]").Append(Environment.NewLine);

                foreach (WorkerFieldWatcher mdr_sub in kp.Value)
                {
                    if (File.Exists(Connections.GlobalListener.NewHelper() + mdr_sub._ComposerCandidate) == false)
                        continue;

                    strbld.Append("verifyMetadata -- ");

                    if (mdr_sub.broadcasterCandidate.Length > 0)
                        strbld.Append("exch[").Append(mdr_sub.broadcasterCandidate).Append("] ");

                    if (mdr_sub.watcherCandidate.Length > 0)
                        strbld.Append("symb[").Append(mdr_sub.watcherCandidate).Append("] ");

                    if (mdr_sub._RuleCandidate.Length > 0)
                        strbld.Append("code[").Append(mdr_sub._RuleCandidate).Append("] ");

                    if (mdr_sub.m_ComparatorCandidate.Length > 0)
                        strbld.Append("isin[").Append(mdr_sub.m_ComparatorCandidate).Append("] ");

                    if (mdr_sub.m_SingletonCandidate.Length > 0)
                        strbld.Append("expr[").Append(mdr_sub.m_SingletonCandidate).Append("] ");

                    strbld.Append("file[").Append(mdr_sub._ComposerCandidate).Append("] ");
                    strbld.Append("date[").Append(mdr_sub.m_WorkerCandidate).Append("] ");
                    strbld.Append("rmt[").Append(mdr_sub.m_PropertyCandidate).Append("] ");
                    strbld.Append(";").Append(Environment.NewLine);
                }
                strbld.Append("verifyMetadata --").Append(Environment.NewLine);
            }
            strbld.Append("verifyMetadata ***********************************");
            return strbld.ToString();
        }

        /*
         * Stores a XML file path & RefMetadata (like a XML header)
         * And its correspondent Metadata items (<hash... )
         */
        public class WorkerFieldWatcher
        {
            public string m_RefCandidate; //Arca, NYSE, CBOE
            public byte m_SystemCandidate; //Contract
            /// <summary>
            /// Value of the item's baseURL attribute, shown in the dumps.
            /// </summary>
            public string statusCandidate;
            public byte tagCandidate; //Api Code
            public string _ProductCandidate; //Api Correlation

            public string _RuleCandidate; //field1
            public string m_ComparatorCandidate; //field2
            public string m_SingletonCandidate; //field3 (add more as needed)

            public string broadcasterCandidate; //Exchange,API Symbol
            public string watcherCandidate; //Name,Correlation

            // Filename XML, Metadata
            public string m_WorkerCandidate;
            /// <summary>
            /// Flags byte compared against the flags parsed from a file's contract_descriptor
            /// element.
            /// </summary>
            public byte parameterCandidate;
            /// <summary>
            /// File name from the hash element's filename attribute; files are checked as
            /// NewHelper() followed by this text.
            /// </summary>
            public string _ComposerCandidate;
            /// <summary>
            /// Text of the template file last chosen for this entry by AddHelper.
            /// </summary>
            public string m_PredicateCandidate;
            /// <summary>
            /// Text of a file with the requested flags, set by AddHelper or FillHelper; null until
            /// then.
            /// </summary>
            public string m_AccountCandidate;
            /// <summary>
            /// Value of the hash element's remote attribute, carried over on duplicates and shown
            /// as rmt in dumps.
            /// </summary>
            public string m_PropertyCandidate;

            /// <summary>
            /// Every string starts as "" except m_AccountCandidate, which starts null, and the
            /// flags start at 9 until a lookup sets them.
            /// </summary>
            public WorkerFieldWatcher()
            {
                m_RefCandidate = "";
                m_SystemCandidate = 0;
                statusCandidate = "";
                tagCandidate = 0;
                _ProductCandidate = "";
                _RuleCandidate = "";
                m_ComparatorCandidate = "";
                m_SingletonCandidate = "";
                broadcasterCandidate = "";
                watcherCandidate = "";
                m_WorkerCandidate = "";
                parameterCandidate = 9;
                _ComposerCandidate = "";
                m_PredicateCandidate = "";
                m_AccountCandidate = null;
                m_PropertyCandidate = "";
            }

            /// <summary>
            /// Builds the index key with the bytes in plain decimal, e.g. "X_3_7", unlike the
            /// two-digit forms used in messages; lookups and duplicate checks all use this text.
            /// </summary>
            public String AssetProduct()
            {
                return m_RefCandidate + "_" + m_SystemCandidate.ToString() + "_" + tagCandidate.ToString();
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("[ref->").Append(m_RefCandidate);
                sb.Append("][contract->").Append(m_SystemCandidate.ToString("D2"));
                sb.Append("][refname->").Append(statusCandidate);
                sb.Append("][api_code->").Append(tagCandidate.ToString("D2"));
                sb.Append("][api_correlation->").Append(_ProductCandidate);
                sb.Append("][field[0]->").Append(_RuleCandidate);
                sb.Append("][field[1]->").Append(m_ComparatorCandidate);
                sb.Append("][field[2]->").Append(m_SingletonCandidate);
                return sb.ToString();
            }


            /// <summary>
            /// Cuts the first field at its first ".xml", so "A.B.c.d.e.f.xml" becomes
            /// "A.B.c.d.e.f", and returns it unchanged when ".xml" is absent; SetCandidate compares
            /// requests and entries through this form.
            /// </summary>
            public String DefineProduct()
            {
                string path = _RuleCandidate;
                int pos = path.IndexOf(".xml");
                if (pos != -1)
                    path = path.Substring(0, pos);
                return path;
            }
        }
    }
}
