/*
 * Converts the contents of an ExporterErrorAdapter to and from a text document whose values are
 * XML-escaped, and collects the binary parts as named byte blobs. CreateDatabase parses that
 * document with XmlDocument, empties and refills the adapter's lists, and pulls binary parts back
 * from _ServiceResolver by name. WriteDatabase goes the other way. It serialises the adapter's
 * fields and writes in-memory binary parts through short-lived scratch files. It hands each part
 * to SortDatabase, which numbers it with the shared counter and appends name/byte pairs to
 * dispatcherResolver. The finished document is written to the given path, read back into one more
 * entry and deleted, so callers receive everything through dispatcherResolver.
 */
using LantaDex.Adapter;
using LantaDex.Consts;
using LantaDex.EventManager;
using LantaDex.MessageFormat;
using LantaDex.Objects;
using LantaDex.Proto;
using LantaDex.SwitchManager;
using LantaDex.Wrappers;
using ExcelDataReader;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using WeldaRex.Debuggers;
using WeldaRex.Mappers;
using WeldaRex.Maps;
using WeldaRex.Resolver;
using WeldaRex.Rules;
using WeldaRex.Services;

namespace LantaDex.Connections
{
    /// <summary>
    /// Each instance carries document header values and two name-to-bytes stores. CreateDatabase
    /// reads _ServiceResolver, and WriteDatabase appends to dispatcherResolver. Neither method
    /// clears either store, so one instance accumulates across calls.
    /// </summary>
    public class ContextPublisherConnector
    {
        private HelperField _ValueResolver;

        /// <summary>
        /// Header text that CreateDatabase sets from the parsed root and WriteDatabase writes back
        /// XML-escaped; starts empty.
        /// </summary>
        internal string m_ProducerResolver;

        /// <summary>
        /// Header flag that round-trips as the AwakeSingleton(19730) literal for true and the
        /// AwakeSingleton(12890) literal for false. When parsing, any other text reads as false.
        /// Defaults to true.
        /// </summary>
        internal Boolean _IdentifierResolver;

        /// <summary>
        /// This and the following static strings are assigned once in the static constructor and
        /// are read-only afterwards.
        /// </summary>
        public static readonly string _SchemaResolver;

        public static readonly string attrResolver;

        public static readonly string m_WrapperResolver;

        public static readonly string m_PoolResolver;

        public static readonly string m_CreatorResolver;

        public static readonly string _DicResolver;

        public static readonly string _ConnectionResolver;

        /// <summary>
        /// Header text handled like m_ProducerResolver; the constructor sets it to the same string
        /// as _SchemaResolver.
        /// </summary>
        public string testsResolver;

        /// <summary>
        /// Blob store read by CreateDatabase. Each key is one of two prefixes (AwakeSingleton 33014
        /// or 33024) followed by an entry's dispatcherVisitor text, the same shape as the names
        /// SortDatabase emits.
        /// </summary>
        private Dictionary<string, byte[]> _ServiceResolver;

        /// <summary>
        /// Output of WriteDatabase: every blob produced, in order. Each is named by SortDatabase,
        /// and one final entry holds the document text.
        /// </summary>
        private List < AttributeListenerMap > dispatcherResolver;

        /// <summary>
        /// Counter behind PrepareDatabase; starts at 0 and is never reset, so indices keep rising
        /// across repeated WriteDatabase calls on one instance.
        /// </summary>
        private int m_DescriptorResolver;

        /// <summary>
        /// Pre-increments, so the first call returns 1, the next 2, and so on; an instance never
        /// hands out the same value twice.
        /// </summary>
        private int PrepareDatabase()
        {
            m_DescriptorResolver++;
            return m_DescriptorResolver;
        }

        /// <summary>
        /// Registers one entry's two binary parts under a fresh index and returns that index so the
        /// caller can write it into the document. With index 3, t1 is named prefix(33014)+"3" and
        /// holds m_WrapperVisitor, and t2 is named prefix(33024)+"3". Both carry _CreatorVisitor as
        /// their third field.
        /// </summary>
        private int SortDatabase(StubAdvisorMapper task)
        {
            int _index = PrepareDatabase();
            AttributeListenerMap t1 = new AttributeListenerMap();
            t1.methodConsumer = AnnotationAdvisorRule.AwakeSingleton(33014) + _index;
            t1.utilsConsumer = task.m_WrapperVisitor;
            t1._ReponseConsumer = task._CreatorVisitor;
            // t1's bytes stay null when the entry has no m_WrapperVisitor.
            dispatcherResolver.Add(t1);


            AttributeListenerMap t2 = new AttributeListenerMap();
            t2.methodConsumer = AnnotationAdvisorRule.AwakeSingleton(33024) + _index;
            t2._ReponseConsumer = task._CreatorVisitor;
            // t2 is added before its bytes are chosen; the list holds the object reference, so the
            // assignments below still reach the stored entry.
            dispatcherResolver.Add(t2);
            // t2's bytes come from _ServiceVisitor when it is non-empty, otherwise from the file
            // at m_PoolVisitor. If neither exists, they remain null from the AttributeListenerMap
            // constructor.
            if (task._ServiceVisitor != null && task._ServiceVisitor.Length > 0)
            {
                t2.utilsConsumer = task._ServiceVisitor;
                return _index;
            }
            // File.Exists returns false instead of throwing for empty or malformed paths, so a
            // missing pool file just leaves t2 without bytes.
            if (!File.Exists(task.m_PoolVisitor))
                return _index;
            t2.utilsConsumer = File.ReadAllBytes(task.m_PoolVisitor);
            return _index;
        }

        /// <summary>
        /// Serialises spec into the text document and publishes it, together with all binary parts,
        /// to dispatcherResolver. It mutates the StubAdvisorMapper objects inside spec: paths are
        /// shortened and scratch data is filled in. A second call on the same spec therefore starts
        /// from those altered values. The connection path serves only as a scratch file and is gone
        /// when the method returns.
        /// </summary>
        public void WriteDatabase(ExporterErrorAdapter spec, string connection)
        {
            FileInfo connectionInfo = new FileInfo(connection);
            string fileName = connectionInfo.Name.Replace(AnnotationAdvisorRule.AwakeSingleton(33034), "");
            // Both directories are used further down to make the absolute pool paths of nested
            // entries relative.
            string currentDirectory = Environment.CurrentDirectory;
            string connectionDirectory = connectionInfo.Directory.FullName;
            StringBuilder sb = new StringBuilder();
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33046));
            // The flag is written as one of the two literals that CreateDatabase recognises when
            // reading.
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33068)).Append(_IdentifierResolver ? AnnotationAdvisorRule.AwakeSingleton(19730) : AnnotationAdvisorRule.AwakeSingleton(12890)).
                Append(AnnotationAdvisorRule.AwakeSingleton(33098));
            // SecurityElement.Escape replaces <, >, &, quotes and apostrophes with entities, so
            // free text cannot break the markup.
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33130)).Append(SecurityElement.Escape(m_ProducerResolver)).
                Append(AnnotationAdvisorRule.AwakeSingleton(33170));
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33212)).Append(SecurityElement.Escape(testsResolver)).
                Append(AnnotationAdvisorRule.AwakeSingleton(33246));
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33282));
            // Each schema entry records its list position n, its name and its bytes.
            for (int n = 0; n < spec.m_EventVisitor._MethodVisitor.Count; n++)
            {
                ConfigurationObserverService message = spec.m_EventVisitor._MethodVisitor[n];
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33300));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33316)).Append(n).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33334));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33354)).Append(SecurityElement.Escape(message.m_MessageVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33376));
                // BitConverter.ToString writes upper-case hex pairs joined by dashes, e.g. {0x0A,
                // 0xFF} becomes "0A-FF", and an empty array gives "". CreateDatabase turns this
                // text back into bytes through PrototypeObserverService.RemovePublisher.
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33400)).Append(BitConverter.ToString(message._ModelVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33416));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33434));
            }
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33452));
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33472)); ;
            // Writes a blank console line; it does not affect the document.
            Console.WriteLine();
            for (int i = 0; i < spec.itemVisitor._InterceptorVisitor.Count; i++)
            {
                StubAdvisorMapper info = spec.itemVisitor._InterceptorVisitor[i];
                // An entry is written to a scratch file when it has no pool path but does hold
                // wrapper bytes. m_PoolVisitor must be non-null here, because its Length is read
                // first.
                Boolean b = info.m_PoolVisitor.Length == 0 && info.m_WrapperVisitor != null && info.m_WrapperVisitor.Length > 0;
                if (b)
                {
                    // spec.DeleteError supplies the scratch path for entry i, and DefineDatabase
                    // writes m_WrapperVisitor to it. The bytes are read back into _ServiceVisitor
                    // before the file is deleted. That order lets SortDatabase take them from
                    // _ServiceVisitor without touching the deleted file.
                    string tempPath = spec.DeleteError(i, info);
                    using (FileStream fs = new FileStream(tempPath, FileMode.Create,
                                     FileAccess.Write))
                    {
                        ComparatorListenerMap.DefineDatabase(info.m_WrapperVisitor, fs);
                    }
                    // Both name fields point at the scratch path. The pool field is later cut to
                    // its file name, but _CreatorVisitor keeps the full path in the output.
                    info._CreatorVisitor = tempPath;
                    info.m_PoolVisitor = tempPath;
                    info.dicVisitor = AnnotationAdvisorRule.AwakeSingleton(33492);
                    info._ServiceVisitor = File.ReadAllBytes(tempPath);
                    File.Delete(tempPath);
                }
                int _index = SortDatabase(info);
                // Only the file name is written, e.g. a pool path ending in \data\a.bin becomes
                // "a.bin". This is skipped when the path is empty.
                if (info.m_PoolVisitor.Length > 0)
                {
                    FileInfo poolFile = new FileInfo(info.m_PoolVisitor);
                    info.m_PoolVisitor = poolFile.Name;
                }
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33506));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33316)).Append(i).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33334));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33524)).Append(SecurityElement.Escape(info.m_PoolVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33540));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33354)).Append(SecurityElement.Escape(info._CreatorVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33376));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33558)).Append(SecurityElement.Escape(info.dicVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33582));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33608)).Append(SecurityElement.Escape(info.m_ConnectionVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33638));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33670)).Append(SecurityElement.Escape(info.m_TestsVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33704));
                // _index ties this entry to the two dispatcherResolver names SortDatabase created
                // for it.
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33740)).Append(_index).
                    
                    Append(AnnotationAdvisorRule.AwakeSingleton(33760));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33782));
            }
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(33802));

            // Only pairs present in both lists are written, e.g. 3 producer objects and 2 value
            // entries give count 2. identifierVisitor is indexed by the same j, so it needs at
            // least count items; CreateDatabase fills all three lists in step.
            int count = spec.m_ProducerVisitor.Count < spec._ValueVisitor.Count ? spec.m_ProducerVisitor.Count : spec._ValueVisitor.Count;
            sb.Append( AnnotationAdvisorRule.AwakeSingleton(33824));
            for (int j = 0; j < count; j++)
            {
                MockCustomerObject objectInfo = spec.m_ProducerVisitor[j];
                ValVisitorResolver messageInfo = spec._ValueVisitor[j];
                byte[] identifierBytes = spec.identifierVisitor[j];
                // Decoding as UTF-8 mirrors the UTF-8 encoding applied when CreateDatabase stores
                // the identifier.
                string identifierText = Encoding.UTF8.GetString(identifierBytes);
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33850));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33874));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33354)).Append(SecurityElement.Escape(objectInfo.m_DefinitionVisitor)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(33376));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33894)).Append(SecurityElement.Escape(identifierText)).
                Append(AnnotationAdvisorRule.AwakeSingleton(33920));
                // These four numbers are written unescaped. CreateDatabase parses the first three
                // with Convert.ToByte and the last with Convert.ToSByte, so values must lie in
                // 0..255 and -128..127 respectively to load again.
                for (int prop1 = 0; prop1 < objectInfo.taskVisitor.Count; prop1++)
                {
                    ReponseVisitor o = objectInfo.taskVisitor[prop1];
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33948));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33966)).Append(o.classVisitor).
                        Append(AnnotationAdvisorRule.AwakeSingleton(33990));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(34016)).Append(o.indexerVisitor).
                        Append(AnnotationAdvisorRule.AwakeSingleton(34048));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(34082)).Append(o.m_AlgoVisitor).
                        Append(AnnotationAdvisorRule.AwakeSingleton(34112));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(34144)).Append(o.m_RequestVisitor).
                        Append(AnnotationAdvisorRule.AwakeSingleton(34172));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(34202));
                }
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(34222));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(34244));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(34278)).Append(messageInfo.stubVisitor ? AnnotationAdvisorRule.AwakeSingleton(19730) : AnnotationAdvisorRule.AwakeSingleton(12890)).
                    Append(AnnotationAdvisorRule.AwakeSingleton(34318));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(33558)).Append(SecurityElement.Escape(messageInfo._RepositoryVisitor)).Append(AnnotationAdvisorRule.AwakeSingleton(33582));
                // Nested entries follow the same scratch-file and SortDatabase steps as top-level
                // ones, with different naming and path handling.
                for (int k = 0; k < messageInfo._InterceptorVisitor.Count; k++)
                {
                    StubAdvisorMapper info = messageInfo._InterceptorVisitor[k];
                    Boolean b = info.m_PoolVisitor.Length == 0 && info.m_WrapperVisitor != null && info.m_WrapperVisitor.Length > 0;

                    if (b)
                    {
                        // The scratch path is built from the object index j and the entry index k.
                        // It is relative, so it resolves against the process's current directory.
                        string tempPath = AnnotationAdvisorRule.AwakeSingleton(34360) + j + AnnotationAdvisorRule.AwakeSingleton(34374) + k + AnnotationAdvisorRule.AwakeSingleton(34394);
                        using (FileStream stream = new FileStream(tempPath, FileMode.Create,
                                     FileAccess.Write))
                        {
                            ComparatorListenerMap.DefineDatabase(info.m_WrapperVisitor, stream);
                        }
                        // Unlike top-level entries, the creator name here is a literal plus k, and
                        // only the pool field receives the scratch path.
                        info._CreatorVisitor = AnnotationAdvisorRule.AwakeSingleton(34406) + k;
                        info.dicVisitor = AnnotationAdvisorRule.AwakeSingleton(33492);
                        info.m_PoolVisitor = tempPath;
                        info._ServiceVisitor = File.ReadAllBytes(tempPath);
                        File.Delete(tempPath);
                    }
                    int _index = SortDatabase(info);
                    // A pool path under the current directory is made relative to it; failing
                    // that, one under the output file's directory is made relative to that. For
                    // example, current directory C:\work and pool C:\work\x\y.bin leave \x\y.bin
                    // for the next step.
                    if (info.m_PoolVisitor.StartsWith(currentDirectory))
                    {
                        info.m_PoolVisitor = info.m_PoolVisitor.Substring(currentDirectory.Length);
                    }else if (info.m_PoolVisitor.StartsWith(connectionDirectory))
                    {
                        info.m_PoolVisitor = info.m_PoolVisitor.Substring(connectionDirectory.Length);
                    }
                    // If the remainder begins with the AwakeSingleton(204) string, exactly one
                    // leading character is dropped, whatever that string's length.
                    if (info.m_PoolVisitor.StartsWith(AnnotationAdvisorRule.AwakeSingleton(204))) info.m_PoolVisitor = info.m_PoolVisitor.Substring(1);
                    // Nested entries omit the creator and tests fields that top-level entries
                    // write.
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(34424));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33316)).Append(k).
                        Append(AnnotationAdvisorRule.AwakeSingleton(33334));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33524)).Append(SecurityElement.Escape(info.m_PoolVisitor)).
                        Append(AnnotationAdvisorRule.AwakeSingleton(33540));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33558)).Append(SecurityElement.Escape(info.dicVisitor)).
                        Append(AnnotationAdvisorRule.AwakeSingleton(33582));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33608)).Append(SecurityElement.Escape(info.m_ConnectionVisitor)).
                        Append(AnnotationAdvisorRule.AwakeSingleton(33638));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(33740)).Append(_index).
                        
                        Append(AnnotationAdvisorRule.AwakeSingleton(33760));
                    sb.Append(AnnotationAdvisorRule.AwakeSingleton(34456));
                }
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(34490));
                sb.Append(AnnotationAdvisorRule.AwakeSingleton(34526));
            }
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(34552));
            sb.Append(AnnotationAdvisorRule.AwakeSingleton(34580));

            // An existing file at the target path is removed first, and the removal is reported on
            // the console.
            if (File.Exists(connection))
            {
                File.Delete(connection);
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(34604) + connection);
            }
            // The document is written with StreamWriter's default UTF-8 encoding, then read back
            // as raw bytes into a final entry named by the AwakeSingleton(34628) literal.
            StreamWriter file = new StreamWriter(connection);
            file.Write(sb.ToString());
            file.Flush();
            file.Close();
            AttributeListenerMap task = new AttributeListenerMap();
            task.utilsConsumer = File.ReadAllBytes(connection);
            task.methodConsumer = AnnotationAdvisorRule.AwakeSingleton(34628);
            dispatcherResolver.Add(task);
            // Deleting the file right after reading leaves the document only inside
            // dispatcherResolver.
            File.Delete(connection);
        }


         

        /// <summary>
        /// Rebuilds info from the document text ord. The five lists are emptied first so a reload
        /// replaces rather than appends. Header values, schema entries, mapper entries and objects
        /// are then read in that order. XmlDocument.LoadXml throws on malformed text, and by then
        /// the lists have already been cleared.
        /// </summary>
        public void CreateDatabase(ExporterErrorAdapter info, string ord, string dir, string t2)
        {
            info.m_EventVisitor._MethodVisitor.Clear();
            info.itemVisitor._InterceptorVisitor.Clear();
            info.m_ProducerVisitor.Clear();
            info.identifierVisitor.Clear();
            info._ValueVisitor.Clear();
            XmlDocument ordDoc = new XmlDocument();
            ordDoc.LoadXml(ord);
            XmlElement ordRoot = ordDoc.DocumentElement;
            testsResolver = PrototypeObserverService.QueryPublisher(ordRoot, AnnotationAdvisorRule.AwakeSingleton(34646));
            // Only an exact, case-sensitive ordinal match with the AwakeSingleton(19730) literal
            // yields true.
            _IdentifierResolver = PrototypeObserverService.QueryPublisher(ordRoot, AnnotationAdvisorRule.AwakeSingleton(34676)).Equals(
                AnnotationAdvisorRule.AwakeSingleton(19730)
                );
            m_ProducerResolver = PrototypeObserverService.QueryPublisher(ordRoot, AnnotationAdvisorRule.AwakeSingleton(34702));
            XmlElement schemaSchemaRoot = PrototypeObserverService.PushPublisher(ordRoot, AnnotationAdvisorRule.AwakeSingleton(34738));
            List<XmlElement> schemaSchemaList = PrototypeObserverService.ExcludePublisher(schemaSchemaRoot, AnnotationAdvisorRule.AwakeSingleton(34752));
            foreach (XmlElement schemaSchema in schemaSchemaList)
            {
                ConfigurationObserverService message = new ConfigurationObserverService();
                message.m_MessageVisitor = PrototypeObserverService.QueryPublisher(schemaSchema, AnnotationAdvisorRule.AwakeSingleton(34764));
                // The text from the hex field is turned into bytes by
                // PrototypeObserverService.RemovePublisher.
                message._ModelVisitor = PrototypeObserverService.RemovePublisher(PrototypeObserverService.QueryPublisher(schemaSchema, AnnotationAdvisorRule.AwakeSingleton(34782)));
                info.m_EventVisitor._MethodVisitor.Add(message);
            }
            XmlElement mapperSchemaRoot = PrototypeObserverService.PushPublisher(ordRoot, AnnotationAdvisorRule.AwakeSingleton(34794));
            List<XmlElement> mapperSchemaList = PrototypeObserverService.ExcludePublisher(mapperSchemaRoot, AnnotationAdvisorRule.AwakeSingleton(34810));
            foreach (XmlElement mapperSchema in mapperSchemaList)
            {
                StubAdvisorMapper mapper = new StubAdvisorMapper();
                mapper.m_PoolVisitor = PrototypeObserverService.QueryPublisher(mapperSchema, AnnotationAdvisorRule.AwakeSingleton(34824));
                mapper._CreatorVisitor = PrototypeObserverService.QueryPublisher(mapperSchema, AnnotationAdvisorRule.AwakeSingleton(34764));
                mapper.dicVisitor = PrototypeObserverService.QueryPublisher(mapperSchema, AnnotationAdvisorRule.AwakeSingleton(34836));
                mapper.m_TestsVisitor = PrototypeObserverService.QueryPublisher(mapperSchema, AnnotationAdvisorRule.AwakeSingleton(34856));
                mapper.dispatcherVisitor = PrototypeObserverService.QueryPublisher(mapperSchema, AnnotationAdvisorRule.AwakeSingleton(34886));
                mapper.m_ConnectionVisitor = PrototypeObserverService.QueryPublisher(mapperSchema, AnnotationAdvisorRule.AwakeSingleton(34902));
                // An empty connection value is replaced by a fixed default, so every mapper ends
                // with a non-empty m_ConnectionVisitor.
                if(mapper.m_ConnectionVisitor.Length == 0) mapper.m_ConnectionVisitor = AnnotationAdvisorRule.AwakeSingleton(34928);
                // Both byte parts are looked up under the prefixes SortDatabase uses, joined to
                // this entry's dispatcherVisitor text. Missing keys leave the fields untouched.
                if (_ServiceResolver.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(33014) + mapper.dispatcherVisitor))
                {
                    mapper.m_WrapperVisitor = _ServiceResolver[AnnotationAdvisorRule.AwakeSingleton(33014) + mapper.dispatcherVisitor];
                }
                if (_ServiceResolver.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(33024) + mapper.dispatcherVisitor))
                {
                    mapper._ServiceVisitor = _ServiceResolver[AnnotationAdvisorRule.AwakeSingleton(33024) + mapper.dispatcherVisitor];
                }
                info.itemVisitor._InterceptorVisitor.Add(mapper);
            }
            XmlElement objectSchemaRoot = PrototypeObserverService.PushPublisher(ordRoot, AnnotationAdvisorRule.AwakeSingleton(34942));
            List<XmlElement> objectSchemaList = PrototypeObserverService.ExcludePublisher(objectSchemaRoot, AnnotationAdvisorRule.AwakeSingleton(34964));
            // Each object schema adds exactly one item to m_ProducerVisitor, identifierVisitor and
            // _ValueVisitor, keeping the three lists index-aligned for WriteDatabase.
            foreach (XmlElement objectSchema in objectSchemaList)
            {
                MockCustomerObject objectInfo = new MockCustomerObject();
                XmlElement objectNode = PrototypeObserverService.PushPublisher(objectSchema, AnnotationAdvisorRule.AwakeSingleton(34984));
                objectInfo.m_DefinitionVisitor = PrototypeObserverService.QueryPublisher(objectNode, AnnotationAdvisorRule.AwakeSingleton(34764));
                List<XmlElement> proto1SchemaList = PrototypeObserverService.ExcludePublisher(objectNode, AnnotationAdvisorRule.AwakeSingleton(35000));
                foreach (XmlElement proto1Schema in proto1SchemaList)
                {
                    ReponseVisitor reponse = new ReponseVisitor();
                    // Convert.ToByte and Convert.ToSByte throw FormatException on non-numeric text
                    // and OverflowException outside their ranges, which aborts the rest of the
                    // load.
                    reponse.classVisitor = Convert.ToByte(PrototypeObserverService.QueryPublisher(proto1Schema, AnnotationAdvisorRule.AwakeSingleton(35014)));
                    reponse.indexerVisitor = Convert.ToByte(PrototypeObserverService.QueryPublisher(proto1Schema, AnnotationAdvisorRule.AwakeSingleton(35034)));
                    reponse.m_AlgoVisitor = Convert.ToByte(PrototypeObserverService.QueryPublisher(proto1Schema, AnnotationAdvisorRule.AwakeSingleton(35062)));
                    reponse.m_RequestVisitor = Convert.ToSByte(PrototypeObserverService.QueryPublisher(proto1Schema, AnnotationAdvisorRule.AwakeSingleton(35088)));
                    objectInfo.taskVisitor.Add(reponse);
                }
                info.m_ProducerVisitor.Add(objectInfo);
                string identifierValue = PrototypeObserverService.QueryPublisher(objectNode, AnnotationAdvisorRule.AwakeSingleton(35112));
                // The identifier is kept as UTF-8 bytes, and WriteDatabase decodes it the same
                // way.
                info.identifierVisitor.Add(Encoding.UTF8.GetBytes(identifierValue));

                ValVisitorResolver messageInfo = new ValVisitorResolver();
                XmlElement messageNode = PrototypeObserverService.PushPublisher(objectSchema, AnnotationAdvisorRule.AwakeSingleton(35134));
                // Same rule as the header flag: only the AwakeSingleton(19730) literal reads as
                // true.
                messageInfo.stubVisitor = PrototypeObserverService.QueryPublisher(messageNode, AnnotationAdvisorRule.AwakeSingleton(35164)).Equals(AnnotationAdvisorRule.AwakeSingleton(19730));
                messageInfo._RepositoryVisitor = PrototypeObserverService.QueryPublisher(messageNode, AnnotationAdvisorRule.AwakeSingleton(34836));
                List<XmlElement> root1SchemaList = PrototypeObserverService.ExcludePublisher(messageNode, AnnotationAdvisorRule.AwakeSingleton(35200));
                foreach (XmlElement root1Schema in root1SchemaList)
                {
                    StubAdvisorMapper object0Info = new StubAdvisorMapper();
                    object0Info.m_PoolVisitor = PrototypeObserverService.QueryPublisher(root1Schema, AnnotationAdvisorRule.AwakeSingleton(34824));
                    object0Info.dicVisitor = PrototypeObserverService.QueryPublisher(root1Schema, AnnotationAdvisorRule.AwakeSingleton(34836));
                    object0Info.dispatcherVisitor = PrototypeObserverService.QueryPublisher(root1Schema, AnnotationAdvisorRule.AwakeSingleton(34886));
                    object0Info.m_ConnectionVisitor = PrototypeObserverService.QueryPublisher(root1Schema, AnnotationAdvisorRule.AwakeSingleton(34902));
                    // Nested entries get the same default connection value as top-level mappers.
                    if (object0Info.m_ConnectionVisitor.Length == 0) object0Info.m_ConnectionVisitor = AnnotationAdvisorRule.AwakeSingleton(34928);
                    if (_ServiceResolver.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(33014) + object0Info.dispatcherVisitor))
                    {
                        object0Info.m_WrapperVisitor = _ServiceResolver[AnnotationAdvisorRule.AwakeSingleton(33014) + object0Info.dispatcherVisitor];
                    }
                    if (_ServiceResolver.ContainsKey(AnnotationAdvisorRule.AwakeSingleton(33024) + object0Info.dispatcherVisitor))
                    {
                        object0Info._ServiceVisitor = _ServiceResolver[AnnotationAdvisorRule.AwakeSingleton(33024) + object0Info.dispatcherVisitor];
                    }
                    messageInfo._InterceptorVisitor.Add(object0Info);
                }
                info._ValueVisitor.Add(messageInfo);
            }
            // Reached only after every list is populated; an exception earlier in the load skips
            // this call.
            info.SetError();
        }

        /// <summary>
        /// InvocationVisitorResolver.PopFilter runs before any static string is assigned. For
        /// m_PoolResolver and m_CreatorResolver the byte is concatenated as decimal text, so
        /// (byte)0x2 inserts "2" and (byte)0x64 inserts "100" between the same two literals.
        /// </summary>
        static ContextPublisherConnector()
        {
            InvocationVisitorResolver.PopFilter();
            _SchemaResolver = AnnotationAdvisorRule.AwakeSingleton(35228);
            attrResolver = AnnotationAdvisorRule.AwakeSingleton(35238);
            m_WrapperResolver = AnnotationAdvisorRule.AwakeSingleton(35264);
            m_PoolResolver = AnnotationAdvisorRule.AwakeSingleton(35290) + (byte)0x2 + AnnotationAdvisorRule.AwakeSingleton(35298);
            m_CreatorResolver = AnnotationAdvisorRule.AwakeSingleton(35290) + (byte)0x64 + AnnotationAdvisorRule.AwakeSingleton(35298);
            _DicResolver = AnnotationAdvisorRule.AwakeSingleton(35318);
            _ConnectionResolver = AnnotationAdvisorRule.AwakeSingleton(35344);
        }

        /// <summary>
        /// Sets the values used until CreateDatabase loads a document: empty producer text, flag
        /// true, tests text equal to _SchemaResolver, empty stores and counter 0. PopFilter runs
        /// first, as in the static constructor.
        /// </summary>
        public ContextPublisherConnector()
        {
            InvocationVisitorResolver.PopFilter();
            _ValueResolver = HelperField.CalculateError();
            m_ProducerResolver = "";
            _IdentifierResolver = true;
            testsResolver = AnnotationAdvisorRule.AwakeSingleton(35228);
            _ServiceResolver = new Dictionary<string, byte[]>();
            dispatcherResolver = new List<AttributeListenerMap>();
            m_DescriptorResolver = 0;
        }

        /// <summary>
        /// One named blob in dispatcherResolver. utilsConsumer holds the bytes, methodConsumer the
        /// name and _ReponseConsumer the entry's creator name. utilsConsumer starts null and stays
        /// null when SortDatabase finds no bytes, so readers must allow for that.
        /// </summary>
        public class AttributeListenerMap
        {
            public Byte[] utilsConsumer;

            public String methodConsumer;

            public String _ReponseConsumer;

            public AttributeListenerMap()
            {
                InvocationVisitorResolver.PopFilter();
                utilsConsumer = null;
                methodConsumer = "";
                _ReponseConsumer = "";
            }
        }
    }
}
