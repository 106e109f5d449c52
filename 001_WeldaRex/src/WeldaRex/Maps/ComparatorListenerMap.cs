/*
 * Turns one-byte codes into names and data-file paths, loads and saves a two-entry settings file,
 * converts between nine-field comma-separated rows and grouped byte blocks, and passes byte
 * buffers through external helper programs to produce 16-bit mono audio. All state is static. The
 * path fields are read by several methods. ruleVisitor and _ComparatorVisitor hold the
 * code-to-name map, which InitDatabase loads once and ConcatDatabase forces to reload.
 * VisitDatabase returns stored names only after such a load. DefineDatabase undoes the byte order
 * that LogoutDatabase produces, and these two and InvokeDatabase remove their temporary files in
 * finally blocks.
 */
using LantaDex.Connections;
using LantaDex.Listeners;
using LantaDex.Wrappers;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using WeldaRex.Mappers;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;
using WeldaRex.Watchers;
using static LantaDex.Listeners.ReaderConsumerListener;
using static LantaDex.Connections.ContextPublisherConnector;

namespace WeldaRex.Maps
{
    public class ComparatorListenerMap
    {
        /// <summary>
        /// Path of the row file that SelectDatabase passes to StopDatabase.
        /// </summary>
        private static string objectVisitor = AnnotationAdvisorRule.AwakeSingleton(38388);
        public static int _RulesVisitor = 0xFA;
        /// <summary>
        /// File that AssetDatabase reads in InitDatabase when no wrapper is supplied.
        /// </summary>
        private static string _ReaderVisitor = AnnotationAdvisorRule.AwakeSingleton(38446);
        /// <summary>
        /// This and the next six paths are the files CallDatabase chooses between by code;
        /// procListener and m_DefinitionListener both select this one.
        /// </summary>
        public static string m_InstanceVisitor = AnnotationAdvisorRule.AwakeSingleton(38492);
        public static string _ParserVisitor = AnnotationAdvisorRule.AwakeSingleton(38572);
        public static string m_BaseVisitor = AnnotationAdvisorRule.AwakeSingleton(38652);
        public static string refVisitor = AnnotationAdvisorRule.AwakeSingleton(38734);
        public static string systemVisitor = AnnotationAdvisorRule.AwakeSingleton(38830);
        public static string _StatusVisitor = AnnotationAdvisorRule.AwakeSingleton(38918);
        public static string tagVisitor = AnnotationAdvisorRule.AwakeSingleton(38998);
        /// <summary>
        /// Prefix joined with fixed names to form every temporary file and helper executable path
        /// in DefineDatabase, InvokeDatabase and LogoutDatabase.
        /// </summary>
        public static string productVisitor = AnnotationAdvisorRule.AwakeSingleton(39092);
        /// <summary>
        /// Code-to-name map. InitDatabase fills it only while it is empty, so a non-empty map
        /// blocks reloading until ConcatDatabase clears it.
        /// </summary>
        private static Dictionary<byte, string> ruleVisitor = new Dictionary<byte, string>();
        /// <summary>
        /// Rebuilt by PostSerializer from ruleVisitor after each successful load, and cleared
        /// together with ruleVisitor.
        /// </summary>
        public static Dictionary<string, byte> _ComparatorVisitor = new Dictionary<string, byte>();
        /// <summary>
        /// Output device for playback. The default -1, or any negative value, leaves WaveOut's own
        /// device number unchanged.
        /// </summary>
        public static int singletonVisitor = -1;
        /// <summary>
        /// Receives exceptions caught in NewDatabase, PostDatabase, InitDatabase and
        /// LogoutDatabase.
        /// </summary>
        private static HelperField broadcasterVisitor = HelperField.CalculateError();

        public static string[] _WatcherVisitor = new string[]{ AnnotationAdvisorRule.AwakeSingleton(39100), AnnotationAdvisorRule.AwakeSingleton(39136), AnnotationAdvisorRule.AwakeSingleton(39168), AnnotationAdvisorRule.AwakeSingleton(39202), AnnotationAdvisorRule.AwakeSingleton(39236), AnnotationAdvisorRule.AwakeSingleton(39270), AnnotationAdvisorRule.AwakeSingleton(39304), AnnotationAdvisorRule.AwakeSingleton(39338), AnnotationAdvisorRule.AwakeSingleton(39372), AnnotationAdvisorRule.AwakeSingleton(39406), AnnotationAdvisorRule.AwakeSingleton(39440), AnnotationAdvisorRule.AwakeSingleton(39474), AnnotationAdvisorRule.AwakeSingleton(39508), AnnotationAdvisorRule.AwakeSingleton(39530), AnnotationAdvisorRule.AwakeSingleton(39552), AnnotationAdvisorRule.AwakeSingleton(39574), AnnotationAdvisorRule.AwakeSingleton(39596), AnnotationAdvisorRule.AwakeSingleton(39618), AnnotationAdvisorRule.AwakeSingleton(39640) };
        /// <summary>
        /// Settings file read by NewDatabase and rewritten whole by PostDatabase.
        /// </summary>
        public static string workerVisitor = AnnotationAdvisorRule.AwakeSingleton(39662);
        /// <summary>
        /// Both directory fields start as the process's current directory, and NewDatabase falls
        /// back to it again when it finds no value.
        /// </summary>
        public static string m_ParameterVisitor = Environment.CurrentDirectory;
        public static string _ComposerVisitor = Environment.CurrentDirectory;

        /// <summary>
        /// The static field initializers above run before this body, so all those strings are
        /// computed before PopFilter is first called.
        /// </summary>
        static ComparatorListenerMap()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Every member is static; each new instance only calls PopFilter again.
        /// </summary>
        public ComparatorListenerMap()
        {
            InvocationVisitorResolver.PopFilter();
        }

        /// <summary>
        /// Maps six codes to strings with an if-chain, so if two of the compared constants share a
        /// value, the earlier branch wins. m_DefinitionListener and _AdvisorDatabase, which
        /// CallDatabase accepts, are not compared here. Unless their values equal one of the six,
        /// they throw with the code appended to the message.
        /// </summary>
        public static string DestroyDatabase(byte max_i)
        {
            if (max_i == procListener)
                return attrResolver;
            else if (max_i == _IssuerDatabase)
                return m_WrapperResolver;
            else if (max_i == m_ResolverDatabase)
                return m_PoolResolver;
            else if (max_i == fieldDatabase)
                return m_CreatorResolver;
            else if (max_i == _VisitorDatabase)
                return _DicResolver;
            else if (max_i == _ObserverDatabase)
                return _ConnectionResolver;
            else
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(37208) + max_i);
        }

        /// <summary>
        /// Picks a map file for the code and loads it through AssetDatabase, returning a fresh
        /// dictionary on each call with no caching. Unknown codes throw the same exception as
        /// DestroyDatabase.
        /// </summary>
        public static Dictionary<byte, string> CallDatabase(byte position_reference)
        {
            string path;

            if (position_reference == procListener)
                path = m_InstanceVisitor;
            else if (position_reference == m_DefinitionListener)
                path = m_InstanceVisitor;
            else if (position_reference == _IssuerDatabase)
                path = _ParserVisitor;
            else if (position_reference == m_ResolverDatabase)
                path = m_BaseVisitor;
            else if (position_reference == fieldDatabase)
                path = refVisitor;
            else if (position_reference == _AdvisorDatabase)
                path = systemVisitor;
            else if (position_reference == _VisitorDatabase)
                path = _StatusVisitor;
            else if (position_reference == _ObserverDatabase)
                path = tagVisitor;
            else
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(37208) + position_reference);

            // If the file is absent, a ConfigThreadWrapper is constructed and discarded. The read
            // below still uses the same path, and File.ReadAllLines throws FileNotFoundException
            // if the file does not exist by then.
            if (!File.Exists(path))
            {
                ConfigThreadWrapper cfg = new ConfigThreadWrapper();
            }

            return AssetDatabase(path);
        }
        /// <summary>
        /// Returns the loaded name for a code, or builds a label from a fixed prefix and the
        /// formatted byte. The formatted byte is padded on the left with zeros to at least two
        /// characters, so a one-character result such as 5 becomes 05. Before InitDatabase has
        /// loaded a map, every code takes the fallback.
        /// </summary>
        public static string VisitDatabase(byte endinstance)
        {
            if (ruleVisitor.ContainsKey(endinstance))
            {
                return ruleVisitor[endinstance];
            }
            else
                return AnnotationAdvisorRule.AwakeSingleton(5078) + endinstance.ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(2, '0');
        }
        /// <summary>
        /// Loads both directory settings. An exception while reading the file goes to CompareError
        /// and leaves both fields as they were.
        /// </summary>
        public static void NewDatabase()
        {
            try
            {
                Dictionary<string, string> config = PrototypeObserverService.MovePublisher(workerVisitor);
                // TryGetValue sets its out argument to null when the key is absent, which
                // overwrites the field; the null checks below put the current directory back in
                // that case.
                config.TryGetValue(AnnotationAdvisorRule.AwakeSingleton(37258), out m_ParameterVisitor);
                config.TryGetValue(AnnotationAdvisorRule.AwakeSingleton(37302), out _ComposerVisitor);
                if (m_ParameterVisitor == null) m_ParameterVisitor = Environment.CurrentDirectory;
                if (_ComposerVisitor == null) _ComposerVisitor = Environment.CurrentDirectory;
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37346) + m_ParameterVisitor);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37392) + _ComposerVisitor);
            }
            catch (Exception e)
            {
                broadcasterVisitor.CompareError(e);
            }
        }
        /// <summary>
        /// Writes both settings to workerVisitor, replacing the whole file, with the same prefixes
        /// NewDatabase prints. A write failure is passed to CompareError instead of thrown.
        /// </summary>
        public static void PostDatabase()
        {
            try
            {
                List<string> l = new List<string>();
                l.Add(AnnotationAdvisorRule.AwakeSingleton(37346) + m_ParameterVisitor);
                l.Add(AnnotationAdvisorRule.AwakeSingleton(37392) + _ComposerVisitor);
                File.WriteAllLines(workerVisitor, l.ToArray());
            }
            catch (Exception e)
            {
                broadcasterVisitor.CompareError(e);
            }
        }
        /// <summary>
        /// Builds a text block: one header line, then one line per StubResolver record decoded from
        /// each group's _ModelVisitor bytes. Every line holds the record's eight fields, each
        /// followed by the same separator, and only the last line of a group ends with the group's
        /// name.
        /// </summary>
        public static string RunDatabase(List<ConfigurationObserverService> setup)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(AnnotationAdvisorRule.AwakeSingleton(37438)).Append(Environment.NewLine);
            for (int i = 0; i < setup.Count; i++)
            {
                ConfigurationObserverService io = setup[i];
                StubResolver[] m = StubResolver.VerifyDatabase(io._ModelVisitor);

                for (int j = 0; j < m.Length; j++)
                {
                    StubResolver f = m[j];
                    sb.Append(f._ExpressionResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f.repositoryResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f.m_ModelResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f.regResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f.proccesorResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f.m_MessageResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f._ManagerResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    sb.Append(f.m_FacadeResolver).Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                    // For a group with three records, only the third line carries the name. A
                    // group that decodes to no records emits no lines at all, so its name does not
                    // appear.
                    if (j == m.Length - 1)
                    {
                        string ll = io.m_MessageVisitor;
                        // A null or blank name is replaced by a prefix plus the group's index in
                        // setup, so an unnamed third group gets the prefix followed by 2.
                        if (ll == null || ll.Trim().Length == 0)
                        {
                            ll = AnnotationAdvisorRule.AwakeSingleton(37758) + i;
                        }
                        sb.Append(ll);
                    }
                    sb.Append(Environment.NewLine);
                }
            }

            return sb.ToString();
        }
        public static List<ConfigurationObserverService> SelectDatabase()
        {
            return StopDatabase(objectVisitor);
        }
        /// <summary>
        /// Reads rows from the file and groups them. Each valid row adds one record, and a row with
        /// a non-empty ninth field closes the group, naming it and concatenating the PatchDatabase
        /// bytes of every record collected since the last group. For example, rows 1,2,3,4,5,6,7,8,
        /// and 9,10,11,12,13,14,15,16,Alpha give one group Alpha holding two records in file order.
        /// Records after the last named row are dropped. A file read failure is printed and the
        /// list built so far is returned.
        /// </summary>
        public static List<ConfigurationObserverService> StopDatabase(string config)
        {
            List<ConfigurationObserverService> d = new List<ConfigurationObserverService>();
            try
            {
                string[] item = File.ReadAllLines(config);
                List<StubResolver> full = new List<StubResolver>();
                foreach (string i in item)
                {
                    string[] spl = i.Split(',');
                    // Only rows that split into exactly nine comma fields count; others are
                    // skipped without affecting the records collected so far.
                    if (spl.Length != 9) continue;
                    // A row whose ninth field equals a fixed marker after trimming and
                    // lower-casing is skipped entirely, its record included.
                    if (spl[8].Trim().ToLower().Equals(AnnotationAdvisorRule.AwakeSingleton(34764))) continue;

                    try
                    {
                        // Fields alternate between byte and ushort. A value out of range, such as
                        // 300 in a byte field, throws OverflowException here, and the row is
                        // skipped. Records already collected stay for the next named row.
                        StubResolver nn = new StubResolver();
                        nn._ExpressionResolver = Convert.ToByte(spl[0].Trim());
                        nn.repositoryResolver = Convert.ToUInt16(spl[1].Trim());
                        nn.m_ModelResolver = Convert.ToByte(spl[2].Trim());
                        nn.regResolver = Convert.ToUInt16(spl[3].Trim());
                        nn.proccesorResolver = Convert.ToByte(spl[4].Trim());
                        nn.m_MessageResolver = Convert.ToUInt16(spl[5].Trim());
                        nn._ManagerResolver = Convert.ToByte(spl[6].Trim());
                        nn.m_FacadeResolver = Convert.ToUInt16(spl[7].Trim());
                        full.Add(nn);
                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee.Message);
                        continue;
                    }
                    string nm = spl[8].Trim();
                    if (nm.Length == 0) continue;
                    ConfigurationObserverService holder = new ConfigurationObserverService();
                    holder.m_MessageVisitor = nm;
                    List<byte> ql = new List<byte>();
                    foreach (StubResolver mm in full)
                    {
                        ql.AddRange(mm.PatchDatabase());
                    }
                    holder._ModelVisitor = ql.ToArray();
                    d.Add(holder);
                    // Clearing here starts the next group empty, so no record belongs to two
                    // groups.
                    full.Clear();
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
            return d;
        }
        public static void ConcatDatabase(MappingThreadWrapper res)
        {
            // InitDatabase keeps a copy of a supplied map, so this Clear leaves the wrapper's
            // m_PropertyAdvisor intact, and the same wrapper can be passed again.
            ruleVisitor.Clear();
            // Clearing both maps first lets InitDatabase get past its early return. If the reload
            // then fails, both maps stay empty rather than keeping old entries.
            _ComparatorVisitor.Clear();
            InitDatabase(res);
        }
        /// <summary>
        /// Loads the code-to-name map once, from the wrapper when one is given and otherwise from
        /// the _ReaderVisitor file, then derives _ComparatorVisitor from it. Failures go to
        /// CompareError instead of being thrown.
        /// </summary>
        public static void InitDatabase(MappingThreadWrapper res)
        {
            try
            {
                if (ruleVisitor.Count > 0) return;
                if (res != null)
                {
                    // A wrapper with a null or empty map throws before any assignment, so the
                    // previous or cleared state is kept.
                    if (res.m_PropertyAdvisor == null || res.m_PropertyAdvisor.Count == 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(37772));
                    // After this, ruleVisitor holds a copy of the caller's dictionary. Later
                    // changes to either one, including the Clear in ConcatDatabase, do not
                    // affect the other.
                    ruleVisitor = new Dictionary<byte, string>(res.m_PropertyAdvisor);

                }
                else
                {
                    // If the file cannot be read or a key does not parse, AssetDatabase throws,
                    // ruleVisitor keeps its previous contents and _ComparatorVisitor is not
                    // rebuilt.
                    ruleVisitor = AssetDatabase(_ReaderVisitor);
                }
                _ComparatorVisitor = PrototypeObserverService.PostSerializer(ruleVisitor);
            }
            catch (Exception u)
            {
                broadcasterVisitor.CompareError(u);
            }
        }
        /// <summary>
        /// Parses a map file into code-name pairs. Lines lacking the separator string are skipped,
        /// the first field is read as hexadecimal after an optional two-character prefix is
        /// removed, and the second field is trimmed. A line with first field 1A and second field "
        /// Name " gives key 26 and value Name. Duplicate keys keep the later line. A key above FF
        /// or a non-hex field throws and aborts the whole load, since there is no per-line catch.
        /// </summary>
        public static Dictionary<byte, string> AssetDatabase(string last)
        {
            Dictionary<byte, string> dd = new Dictionary<byte, string>();
            string[] item = File.ReadAllLines(last);
            foreach (string i in item)
            {
                if (i.IndexOf(AnnotationAdvisorRule.AwakeSingleton(5332)) == -1)
                {
                    continue;
                }
                if (i.Trim().Length == 0)
                {
                    continue;
                }
                string[] split = i.Split(',');
                // Substring(2) removes exactly two characters, so the prefix being checked and
                // this length must stay in step.
                if (split[0].StartsWith(AnnotationAdvisorRule.AwakeSingleton(5078))) split[0] = split[0].Substring(2);
                byte key = Convert.ToByte(split[0], 16);
                string val = split[1].Trim();
                dd[key] = val;
            }
            return dd;
        }
        /// <summary>
        /// Reorders the buffer and writes it to a temporary input file, then runs a helper that
        /// writes an output file. It then either copies a header and that output into the given
        /// stream or plays the output as 16-bit mono audio. Exceptions propagate to the caller
        /// after the finally block removes both temporary files.
        /// </summary>
        public static void DefineDatabase(byte[] item, System.IO.Stream map = null)
        {
            string infile = productVisitor + AnnotationAdvisorRule.AwakeSingleton(37812);
            string outfile = productVisitor + AnnotationAdvisorRule.AwakeSingleton(37836);
            try
            {
                // Deleting leftover files first means that if the helper writes nothing, the later
                // read fails instead of using output from an earlier call.
                if (File.Exists(infile)) File.Delete(infile);
                if (File.Exists(outfile)) File.Delete(outfile);
                int rate = 16000;
                byte[] nb = new byte[item.Length];
                // Works in groups of six bytes, so the length must be a multiple of six; otherwise
                // a read past the end throws IndexOutOfRangeException. An empty buffer writes an
                // empty input file.
                for (int n = 0; n < item.Length; n += 6)
                {
                    byte a0 = item[n];
                    byte a1 = item[n + 1];
                    byte a2 = item[n + 2];
                    byte a3 = item[n + 3];
                    byte a4 = item[n + 4];
                    byte a5 = item[n + 5];
                    if (n == 0)
                    {
                        // A first byte of 1 selects 32000 in place of 16000 and is zeroed before
                        // the reorder. LogoutDatabase writes this byte as its rate flag.
                        if (a0 == 1)
                        {
                            rate = 32000;
                            a0 = 0;
                        }
                    }
                    // Each group a0..a5 becomes a1 a2 a5 a0 a3 a4, the inverse of LogoutDatabase's
                    // order. For example, 01 10 20 30 40 50 in the first group sets the rate to
                    // 32000 and yields 10 20 50 00 30 40.
                    nb[n] = a1;
                    nb[n + 1] = a2;
                    nb[n + 2] = a5;

                    nb[n + 3] = a0;
                    nb[n + 4] = a3;
                    nb[n + 5] = a4;
                }
                BinaryWriter bw = new BinaryWriter(File.Open(infile, FileMode.Create));
                bw.Write(nb);
                bw.Flush();
                bw.Close();
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37860));
                using (Process pxx = new Process())
                {
                    pxx.StartInfo.UseShellExecute = false;
                    pxx.StartInfo.FileName = productVisitor + AnnotationAdvisorRule.AwakeSingleton(37890);
                    pxx.StartInfo.CreateNoWindow = true;
                    pxx.StartInfo.WorkingDirectory = AnnotationAdvisorRule.AwakeSingleton(210);
                    pxx.StartInfo.Arguments = AnnotationAdvisorRule.AwakeSingleton(37918) + infile + AnnotationAdvisorRule.AwakeSingleton(37924) + outfile + AnnotationAdvisorRule.AwakeSingleton(37918);
                    pxx.Start();
                    System.DateTime sn = DateTime.Now;
                    // Polls every 100 ms and stops after about 3000 ms whether or not the helper
                    // has exited; the output file is read next in both cases.
                    while (!pxx.HasExited)
                    {
                        System.Threading.Thread.Sleep(100);
                        if (DateTime.Now.Subtract(sn).TotalMilliseconds >= 3000)
                        {
                            break;
                        }
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37934));
                    }
                }
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37958));
                if (map != null)
                {
                    MemoryStream ms = new MemoryStream();
                    byte[] bts = File.ReadAllBytes(outfile);
                    // bts.Length / 2 is the count of 16-bit samples, so 32000 bytes give 16000
                    // samples. Whatever LoginDatabase writes into ms goes to the stream ahead of
                    // the raw output.
                    TokenResolver.LoginDatabase(ms, false, 1, 16, rate, (bts.Length / 2));
                    byte[] ex = ms.ToArray();
                    map.Write(ex, 0, ex.Length);
                    map.Write(bts, 0, bts.Length);
                }
                else
                {
                    WaveOut wv = new WaveOut();
                    if (singletonVisitor >= 0) wv.DeviceNumber = singletonVisitor;
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37984) + wv.DeviceNumber);
                    // The output is read fully into memory before Play, so the finally block can
                    // delete the file while playback continues. Play starts playback without
                    // waiting for it to finish.
                    System.IO.MemoryStream bint = new System.IO.MemoryStream(File.ReadAllBytes(outfile));
                    WaveFormat fmt = new WaveFormat(rate, 16, 1);
                    RawSourceWaveStream mss = new RawSourceWaveStream(bint, fmt);
                    wv.Init(mss);
                    wv.Play();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {

                try
                {
                    if (File.Exists(infile)) File.Delete(infile);
                    if (File.Exists(outfile)) File.Delete(outfile);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
        }
        /// <summary>
        /// Follows the same steps as DefineDatabase with its own temporary names and helper. It
        /// passes the buffer through unchanged and always uses 16000 samples per second.
        /// </summary>
        public static void InvokeDatabase(byte[] param, System.IO.Stream cust = null)
        {
            string infile = productVisitor + AnnotationAdvisorRule.AwakeSingleton(38030);
            string outfile = productVisitor + AnnotationAdvisorRule.AwakeSingleton(38052);
            try
            {
                if (File.Exists(infile)) File.Delete(infile);
                if (File.Exists(outfile)) File.Delete(outfile);

                BinaryWriter bw = new BinaryWriter(File.Open(infile, FileMode.Create));
                bw.Write(param);
                bw.Flush();
                bw.Close();
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(38078) + param.Length);
                using (Process pxx = new Process())
                {
                    pxx.StartInfo.UseShellExecute = false;
                    pxx.StartInfo.FileName = productVisitor + AnnotationAdvisorRule.AwakeSingleton(38134);
                    pxx.StartInfo.CreateNoWindow = true;
                    pxx.StartInfo.WorkingDirectory = AnnotationAdvisorRule.AwakeSingleton(210);
                    pxx.StartInfo.Arguments = AnnotationAdvisorRule.AwakeSingleton(37918) + infile + AnnotationAdvisorRule.AwakeSingleton(37924) + outfile + AnnotationAdvisorRule.AwakeSingleton(37918);
                    pxx.Start();
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(38176) + pxx.StartInfo.Arguments);
                    System.DateTime sn = DateTime.Now;
                    while (!pxx.HasExited)
                    {
                        System.Threading.Thread.Sleep(100);
                        if (DateTime.Now.Subtract(sn).TotalMilliseconds >= 3000)
                        {
                            break;
                        }
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37934));
                    }
                }
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37958));
                if (cust != null)
                {
                    MemoryStream ms = new MemoryStream();
                    byte[] bts = File.ReadAllBytes(outfile);
                    TokenResolver.LoginDatabase(ms, false, 1, 16, 16000, (bts.Length / 2));
                    byte[] ex = ms.ToArray();
                    cust.Write(ex, 0, ex.Length);
                    cust.Write(bts, 0, bts.Length);
                }
                else
                {
                    WaveOut wv = new WaveOut();
                    if (singletonVisitor >= 0) wv.DeviceNumber = singletonVisitor;
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37984) + wv.DeviceNumber);
                    System.IO.MemoryStream bint = new System.IO.MemoryStream(File.ReadAllBytes(outfile));
                    WaveFormat fmt = new WaveFormat(16000, 16, 1);
                    RawSourceWaveStream mss = new RawSourceWaveStream(bint, fmt);
                    wv.Init(mss);
                    wv.Play();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Each file is deleted in its own try, so a failure removing the output does not
                // stop removal of the input.
                try
                {
                    if (File.Exists(outfile)) File.Delete(outfile);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
                try
                {
                    if (File.Exists(infile)) File.Delete(infile);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
        }
        /// <summary>
        /// Converts in the opposite direction from DefineDatabase. It copies the bytes
        /// TokenResolver.PopDatabase reads from the item file into a temporary file, runs a helper
        /// with the output path and second as arguments, then reorders the helper's output in
        /// groups of six. A null or empty second throws before any file is touched, and every
        /// failure is reported to CompareError and rethrown.
        /// </summary>
        public static byte[] LogoutDatabase(string item, string second, string dic)
        {
            FileStream source = null;
            FileStream target = null;
            string org = productVisitor + AnnotationAdvisorRule.AwakeSingleton(38240);
            string dest = productVisitor + AnnotationAdvisorRule.AwakeSingleton(38262);
            try
            {
                if (second == null || second.Length == 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(38284));
                if (File.Exists(dest)) File.Delete(dest);
                if (File.Exists(org)) File.Delete(org);
                source = new FileStream(item, FileMode.Open, FileAccess.Read);
                target = new FileStream(org, FileMode.Create, FileAccess.Write);
                BinaryReader brr = new BinaryReader(source);
                byte[] cc = TokenResolver.PopDatabase(brr);
                target.Write(cc, 0, cc.Length);
                // Closing here flushes the written bytes before the helper runs. Nulling the
                // streams means the finally block closes them only when an exception came before
                // this point.
                source.Close();
                source.Dispose();
                target.Close();
                target.Dispose();
                source = null;
                target = null;
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37860));
                using (Process cp = new Process())
                {
                    cp.StartInfo.UseShellExecute = false;
                    cp.StartInfo.FileName = productVisitor + AnnotationAdvisorRule.AwakeSingleton(38328);
                    cp.StartInfo.CreateNoWindow = true;
                    cp.StartInfo.WorkingDirectory = AnnotationAdvisorRule.AwakeSingleton(210);
                    // Double quotes are removed from second before it is appended to the argument
                    // line.
                    cp.StartInfo.Arguments = AnnotationAdvisorRule.AwakeSingleton(37918) + org + AnnotationAdvisorRule.AwakeSingleton(37924) + dest + AnnotationAdvisorRule.AwakeSingleton(38356) + second.Replace("\"", string.Empty);
                    cp.Start();
                    Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(38176) + cp.StartInfo.Arguments);
                    System.DateTime sn = DateTime.Now;
                    while (!cp.HasExited)
                    {
                        System.Threading.Thread.Sleep(100);
                        if (DateTime.Now.Subtract(sn).TotalMilliseconds >= 3000)
                        {
                            break;
                        }
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37934));
                    }
                }
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(37958));
                byte[] gg = File.ReadAllBytes(dest);
                byte[] kk = new byte[gg.Length];
                // The helper's output length must be a multiple of six, or a read past the end
                // throws.
                for (int n = 0; n < gg.Length; n += 6)
                {
                    byte a0 = gg[n];
                    byte a1 = gg[n + 1];
                    byte a2 = gg[n + 2];
                    byte a3 = gg[n + 3];
                    byte a4 = gg[n + 4];
                    byte a5 = gg[n + 5];
                    if (n == 0)
                    {
                        // The first group's a3 is replaced by a flag that lands in the first byte:
                        // 1 when dic equals a fixed string and 0 otherwise. DefineDatabase reads 1
                        // there as the 32000 rate. dic must not be null once the output has any
                        // bytes.
                        if (dic.Equals(AnnotationAdvisorRule.AwakeSingleton(38364))) a3 = 1; else a3 = 0;
                        Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(38378) + a3);
                    }
                    // Each group a0..a5 becomes a3 a0 a1 a4 a5 a2. Applying DefineDatabase's order
                    // a1 a2 a5 a0 a3 a4 to that returns a0..a5.
                    kk[n] = a3;
                    kk[n + 1] = a0;
                    kk[n + 2] = a1;

                    kk[n + 3] = a4;
                    kk[n + 4] = a5;
                    kk[n + 5] = a2;
                }
                return kk;
            }
            catch (Exception e)
            {
                broadcasterVisitor.CompareError(e);
                throw e;
            }
            finally
            {
                if (source != null)
                {
                    source.Close();
                    source.Dispose();
                }
                if (target != null)
                {
                    target.Close();
                    target.Dispose();
                }
                try
                {
                    if (File.Exists(dest)) File.Delete(dest);
                    if (File.Exists(org)) File.Delete(org);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
        }
    }
}
