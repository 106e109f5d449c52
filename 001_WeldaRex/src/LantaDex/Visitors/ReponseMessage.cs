/*
 * Parses a binary package into a list of typed entries, checks them against each other and against
 * a header, and writes the package back out as bytes. The byte constructor hands the input to
 * FlushConfiguration. A whole image goes to DisableConfiguration, which reads a 32-byte header
 * into m_RegMessage and a layout table into m_CustomerMessage, then parses each slice the table
 * points to. A lone entry goes straight to SetupConfiguration. SetupConfiguration picks a parser
 * from the entry's leading four bytes; each parser fills one ProcessProccesorRole, and the results
 * collect in _TokenMessage. Callers then find or edit entries by type, run AwakeConfiguration to
 * check them, and call ValidateConfiguration to rebuild the image from the table, the entries and
 * the header.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Text;
using System.Security;
using System.Security.Cryptography;

using VELROVIO;
using WeldaRex;
using LantaDex.Adapter;
using LantaDex.Structs;
using WeldaRex.Candidates;
using WeldaRex.Common;
using WeldaRex.Filter;
using WeldaRex.Objects;
using LantaDex.Roles;
using LantaDex.Readers;
using LantaDex.Writers;

using WeldaRex.Listeners;
using WeldaRex.Specifications;
using WeldaRex.Records;


namespace LantaDex.Visitors
{
    /// <summary>
    /// Holds one parsed package: its header (m_RegMessage), its layout table (m_CustomerMessage)
    /// and its typed entries (_TokenMessage). Every lookup by type returns the first entry that
    /// matches, so any duplicates after it are only reached by iterating the list.
    /// </summary>
    public class ReponseMessage
    {
        /// <summary>
        /// One parsed entry. The parsers fill it from one of three sources: a single
        /// ValueCandidate, a list of them (m_ParamsIndexer), or an AnnotationWrapperSpec header.
        /// Most members test which of these fields is non-null to decide how to answer.
        /// </summary>
        public class ProcessProccesorRole
        {
            // 内容部分
            public ServiceWrapperSpec.TaskPriority descriptorIndexer = ServiceWrapperSpec.TaskPriority.UNKNOW; // 类型
            /// <summary>
            /// The entry's type as written in the source: the two bytes of the ValueCandidate or
            /// AnnotationWrapperSpec type value from which descriptorIndexer was derived.
            /// </summary>
            public byte[] _IteratorIndexer=null;		//Type
	        /// <summary>
	        /// The entry's bytes as they are stored and written back by ValidateConfiguration.
	        /// Depending on the parser, this is the raw input, the concatenation of padded
	        /// sub-entries, or the output of a conversion step.
	        /// </summary>
	        public byte[] m_ModelIndexer = null;
	        /// <summary>
	        /// Reference string of the entry. AwakeConfiguration passes it to the
	        /// ReaderProccesorRole checks, and PublishCode turns it into a header code byte.
	        /// </summary>
	        public string m_RefIndexer = "";
	        public string m_AttributeIndexer = "";
            /// <summary>
            /// Compared with ReaderProccesorRole.m_ObserverServer in AwakeConfiguration; whether it
            /// must equal that value or must differ from it depends on the role chosen from the
            /// header.
            /// </summary>
            public ushort m_ProducerIndexer=0;
		    public uint m_PredicateIndexer=0;

            public string m_ContainerIndexer = "";
            /// <summary>
            /// Set to the construction time of the entry and not changed by any code in this class.
            /// </summary>
            public DateTime consumerIndexer = DateTime.Now;
            /// <summary>
            /// True when the entry was filled from a ValueCandidate (single or list), false when it
            /// came from a bare AnnotationWrapperSpec. AwakeConfiguration requires it to equal its
            /// force flag for data-type entries.
            /// </summary>
            public bool invocationIndexer = false;

            // -----------------------------------------

            public ValueCandidate tagIndexer = null; 
            /// <summary>
            /// Set by InsertConfiguration, ListConfiguration and the AP branch of
            /// CompareConfiguration; EnableTemplate returns it only when neither m_ParamsIndexer
            /// nor tagIndexer is set.
            /// </summary>
            internal AnnotationWrapperSpec m_AuthenticationIndexer = null;
            /// <summary>
            /// Sub-entries of a multi-entry blob in file order. CompareConfiguration reads the type
            /// from the first item, and for parameter packages takes the reference from the last.
            /// </summary>
            internal ValueCandidate[] m_ParamsIndexer = null;
	        /// <summary>
	        /// Per-entry text. CompareConfiguration joins the sub-entries' texts with the
	        /// ConnectDatabase(40688) separator.
	        /// </summary>
	        internal SetterExporter.ManagerWrapperSpec   _FactoryIndexer;
	        internal string _ExceptionIndexer = null; // output description



            internal Dictionary<String, String> _RepositoryIndexer = new Dictionary<string, string>();// 其他属性

            /// <summary>
            /// Not read by any code in this class; it starts at -1.
            /// </summary>
            public int recordIndexer = -1;
            public string m_FilterIndexer = "";

            // 预留字节数组
            public byte[] _InstanceIndexer = null;


            /// <summary>
            /// Every new entry triggers ReaderProduct.FlushInitializer, as the ReponseMessage
            /// constructors also do, before any parsing uses it.
            /// </summary>
            public ProcessProccesorRole()
            {
                ReaderProduct.FlushInitializer();
            }

            // -------------------------------------

            public int AwakeTemplate()
            {
                // Size of the entry. For an AP table (FlushTemplate) it is the sum of the three
                // size fields of every sub-entry, with padding left out. For example, sub-entries
                // sized (16,8,40) and (16,8,100) give 64+124=188. Any other entry reports the
                // length of m_ModelIndexer, or 0 when that is null.
                if (FlushTemplate() && m_ParamsIndexer != null && m_ParamsIndexer.Length > 0)
                {
                    uint ret = 0;
                    foreach (ValueCandidate data in m_ParamsIndexer)
                    {
                        // The sum accumulates in a uint and wraps on overflow before the cast to
                        // int.
                        ret += data._ContextWrapper + data._GetterWrapper + data._SerializerWrapper;
                    }
                    return (int)ret;
                }
                else if (m_ModelIndexer != null) return (int)m_ModelIndexer.Length;
                else
                    return 0;
            }


            /// <summary>
            /// Returns the objects the entry was parsed from, taking the first non-null source in
            /// this order: all sub-entries, the single tag, or the annotation header. It returns an
            /// empty array when none is set.
            /// </summary>
            public object[] EnableTemplate()
            {
                List<object> ret = new List<object>();
                if (m_ParamsIndexer != null)
                {
                    ret.AddRange(m_ParamsIndexer);
                }
                else if (tagIndexer != null)
                {
                    ret.Add(tagIndexer);
                }
                else if (m_AuthenticationIndexer != null)
                {
                    ret.Add(m_AuthenticationIndexer);
                }

                return ret.ToArray();
            }



            /// <summary>
            /// Serializes through a SingletonStubListener built on the classWrapper of the last
            /// sub-entry, or else of the single tag. It returns null when neither carries a
            /// classWrapper.
            /// </summary>
            public byte[] ValidateTemplate(SingletonStubListener.AuthenticationRuleRecord config)
            {

                if (m_ParamsIndexer != null && m_ParamsIndexer[m_ParamsIndexer.Length - 1] != null && m_ParamsIndexer[m_ParamsIndexer.Length - 1].classWrapper != null)
                {
                    SingletonStubListener status = new SingletonStubListener(m_ParamsIndexer[m_ParamsIndexer.Length - 1].classWrapper, false);
                    return status.RateParser(config);
                }
                else if (tagIndexer != null && tagIndexer.classWrapper != null)
                {
                    SingletonStubListener status = new SingletonStubListener(tagIndexer.classWrapper, false);
                    return status.RateParser(config);
                }
                return null;
            }



	        // Part 2  解密相关
            public bool InitTemplate()
            {
                // Only MCU_CODE, DSP_CODE and DHA_CODE entries can report true. The value 236 in
                // _HelperWrapper is checked on the single tag first, then on the last sub-entry.
                if (descriptorIndexer != ServiceWrapperSpec.TaskPriority.MCU_CODE && descriptorIndexer != ServiceWrapperSpec.TaskPriority.DSP_CODE && descriptorIndexer != ServiceWrapperSpec.TaskPriority.DHA_CODE)
                    return false;

                if (tagIndexer != null && tagIndexer._HelperWrapper == 236)
                    return true;

                if (m_ParamsIndexer != null && m_ParamsIndexer.Length > 0 && m_ParamsIndexer[m_ParamsIndexer.Length - 1]._HelperWrapper == 236) // 这个参数表示是多条数据的，并且最后一条采用了加密
                    return true;

                return false;
            }



            // Part 3  属性相关
            public bool SortTemplate()
            {
                // True only for an AP_Code or AP_Parameter entry with exactly one sub-entry whose
                // name maps to a known token, meaning neither NULL nor Unknown.
                if (m_ParamsIndexer == null) return false;
                if (!(m_ParamsIndexer.Length == 1)) return false;
                if (descriptorIndexer != ServiceWrapperSpec.TaskPriority.AP_Code && descriptorIndexer != ServiceWrapperSpec.TaskPriority.AP_Parameter) return false;

                SetterExporter.TokenStubListener t = SetterExporter.ForgotPage(m_ParamsIndexer[0].PrintParser());
                return t != SetterExporter.TokenStubListener.NULL && t != SetterExporter.TokenStubListener.Unknown;
            }


            // Part 4 
            public bool FlushTemplate()
            {
                // An AP entry counts as a table when its first sub-entry's name equals the text of
                // TokenStubListener.TABL. AwakeTemplate relies on this to choose how it sums
                // sizes.
                if (m_ParamsIndexer == null) return false;
                if (m_ParamsIndexer.Length == 0) return false;
                if (descriptorIndexer != ServiceWrapperSpec.TaskPriority.AP_Code && descriptorIndexer != ServiceWrapperSpec.TaskPriority.AP_Parameter) return false;
                return m_ParamsIndexer[0].PrintParser().Equals(SetterExporter.TokenStubListener.TABL.ToString());
            }

            // Part 5
            public SetterExporter.TokenStubListener DisableTemplate()
            {
                // Maps the name of the first sub-entry, or else the single tag, to a token, and
                // returns Unknown when neither exists.
                if (m_ParamsIndexer != null && m_ParamsIndexer.Length > 0)
                    return SetterExporter.ForgotPage(m_ParamsIndexer[0].PrintParser());
                else if (tagIndexer != null)
                    return SetterExporter.ForgotPage(tagIndexer.PrintParser());
                else
                    return SetterExporter.TokenStubListener.Unknown;
            }



            // Part 6 属性解析
            public string TestTemplate()
            {
                // Builds one line per sub-entry: the name, the ConnectDatabase(3946) text, the
                // value, then the ConnectDatabase(3836) text. It returns an empty string when
                // there is no sub-entry list.
                if (m_ParamsIndexer == null) return "";
                StringBuilder ret = new StringBuilder();

                foreach (ValueCandidate data in m_ParamsIndexer)
                {
                    // A newline goes in only between lines, so the result has no leading or
                    // trailing newline.
                    if (ret.Length > 0) ret.Append(Environment.NewLine);
                    ret.Append(data.PrintParser() + CallbackProduct.ConnectDatabase(3946) + data.ManageParser() + CallbackProduct.ConnectDatabase(3836));

                }
                return ret.ToString();
            }


            public string InvokeTemplate()
            {
                // The reference and the attribute text, which goes through
                // RoleParser.PrepareImporter, joined with the same ConnectDatabase(40688)
                // separator used elsewhere in this file.
                return m_RefIndexer + CallbackProduct.ConnectDatabase(40688) + RoleParser.PrepareImporter(m_AttributeIndexer);
            }

            /// <summary>
            /// Returns a fresh list holding the bytes of m_ModelIndexer, so changes to the list do
            /// not reach the entry. It is empty when m_ModelIndexer is null.
            /// </summary>
            public List<byte> ReadTemplate()
            {
                List<byte> ret = new List<byte>();
                if (m_ModelIndexer != null) ret.AddRange(m_ModelIndexer);


                return ret;
            }

            /// <summary>
            /// Joins the trimmed reference, the trimmed attribute text (only when it is not blank)
            /// and the entry text with newlines. A newline is added only after something has
            /// already been written, so an empty reference gives no blank first line.
            /// </summary>
            public string NewTemplate()
            {
                StringBuilder ret = new StringBuilder();
                if (m_RefIndexer != null) ret.Append(m_RefIndexer.Trim());
                if (m_AttributeIndexer != null && m_AttributeIndexer.Trim().Length > 0)
                {
                    if (ret.Length > 0) ret.Append(System.Environment.NewLine);
                    ret.Append(m_AttributeIndexer.Trim());
                }
                if (_ExceptionIndexer != null)
                {
                    if (ret.Length > 0) ret.Append(System.Environment.NewLine);
                    ret.Append(_ExceptionIndexer);
                }
                return ret.ToString();
            }


            /// <summary>
            /// Debug text with type, reference, producer, predicate (formatted by
            /// ListenerStubListener.AddServer), entry text and byte count. The byte count is 0 when
            /// m_ModelIndexer is null.
            /// </summary>
            public override string ToString()
            {
                StringBuilder ret = new StringBuilder();
                ret.Append(CallbackProduct.ConnectDatabase(178138)).Append(this.descriptorIndexer).Append(CallbackProduct.ConnectDatabase(14800));
                ret.Append(CallbackProduct.ConnectDatabase(31366)).Append(this.m_RefIndexer).Append(CallbackProduct.ConnectDatabase(14800));
                ret.Append(CallbackProduct.ConnectDatabase(31680) + this.m_ProducerIndexer.ToString()).Append(CallbackProduct.ConnectDatabase(14800));
                ret.Append(CallbackProduct.ConnectDatabase(31914) + ListenerStubListener.AddServer(this.m_PredicateIndexer)).Append(CallbackProduct.ConnectDatabase(14800));
                ret.Append(CallbackProduct.ConnectDatabase(210302) + this._ExceptionIndexer).Append(CallbackProduct.ConnectDatabase(14800));
                ret.Append(CallbackProduct.ConnectDatabase(210322) + (this.m_ModelIndexer == null ? 0 : this.m_ModelIndexer.Length));

                return ret.ToString();
            }
        }


        // Private 区
        private ContextMessage m_ValMessage;

        /// <summary>
        /// The parsed entries in load order. Entries added by FillConfiguration go to the end
        /// unless they replace an entry of the same type in place.
        /// </summary>
        public List<ProcessProccesorRole> _TokenMessage;

        /// <summary>
        /// Package header. It is filled from a 32-byte header by DisableConfiguration, or rebuilt
        /// by AddConfiguration. It also holds the key length (initializerConnection) and the key
        /// bytes (_MappingConnection).
        /// </summary>
        private QueueConnection m_RegMessage;
        /// <summary>
        /// Records the iscaller argument of the byte constructor; FillConfiguration parses its own
        /// input with false.
        /// </summary>
        private bool m_MappingMessage = false;

        /// <summary>
        /// The four bytes that follow the header, read by DisableConfiguration.
        /// ValidateConfiguration does not write them back.
        /// </summary>
        private byte[] _StructMessage = null;
        /// <summary>
        /// Layout table that gives each item's type, offset and capacity. ValidateConfiguration and
        /// the loop in DisableConfiguration both depend on it being set.
        /// </summary>
        private ServiceWrapperSpec m_CustomerMessage = null;

        public string watcherMessage = "";              // 描述
        private byte _AdvisorMessage = 0;               // 获取DSP参数用的ConfigureCode
        /// <summary>
        /// Raw NVDS bytes kept from the last image load. They are not parsed into an entry, and
        /// ValidateConfiguration writes them back only when readcounter is true.
        /// </summary>
        private byte[] mapperMessage = null;


	// Getters
        public byte PostConfiguration() { return m_RegMessage._ReponseConnection; }

        /// <summary>
        /// The header byte that CustomizeConfiguration prints second and that AddConfiguration sets
        /// from paramID.
        /// </summary>
        public byte ComputeConfiguration() { return m_RegMessage.m_ConfigConnection; }

	
        /// <summary>
        /// The header byte that AddConfiguration sets from col_high.
        /// </summary>
        public byte PatchConfiguration() { return m_RegMessage.writerConnection; }


  
        /// <summary>
        /// Byte read just after the DSP_PARAM entry's ValueCandidate by ForgotConfiguration; it
        /// stays 0 if no such entry was parsed.
        /// </summary>
        public byte LoginConfiguration() { return _AdvisorMessage; }

        /// <summary>
        /// Returns what m_RegMessage.PrepareAdapter gives back; IncludeConfiguration uses the same
        /// call to set up the header of its copy.
        /// </summary>
        public QueueConnection ConcatConfiguration() { return m_RegMessage.PrepareAdapter(); }

  
        //-------------------------------------
        //
        // Adpter
        //
        //-------------------------------------




        // New
        public ReponseMessage()
        {
            // Runs the same initialization as every entry and gets a context object that
            // FlushConfiguration later uses to record load errors.
            ReaderProduct.FlushInitializer();
            m_ValMessage = ContextMessage.PostConnection();

            _TokenMessage = new List<ProcessProccesorRole>();
            m_RegMessage = new QueueConnection();
            m_MappingMessage = false;
            watcherMessage = "";
            _AdvisorMessage = 0;
            mapperMessage = null;
        }

        // New
        public ReponseMessage(byte[] last, bool iscaller = true)
        {
            // Same field setup as the empty constructor. It then parses last and logs the elapsed
            // seconds. Load errors from ListenerStubListener.MoveServer are recorded rather than
            // thrown, so the result may hold no entries.
            ReaderProduct.FlushInitializer();
            m_ValMessage = ContextMessage.PostConnection();

            _TokenMessage = new List<ProcessProccesorRole>();
            m_RegMessage = new QueueConnection();
            m_MappingMessage = false;
            watcherMessage = "";
            _AdvisorMessage = 0;
            mapperMessage = null;

            m_MappingMessage = iscaller;

            DateTime begin = DateTime.Now;


            this.FlushConfiguration(last);

            MockWrapper.DestroyItem(CallbackProduct.ConnectDatabase(45594) + DateTime.Now.Subtract(begin).TotalSeconds);
        }


        /// <summary>
        /// Builds a new message that shares the entry objects, the struct bytes and the layout
        /// table with this one. The list itself is new, so adding or removing entries does not
        /// affect the source. mapperMessage is not carried over and stays null in the copy.
        /// </summary>
        public ReponseMessage IncludeConfiguration()
        {
            ReponseMessage ret = new ReponseMessage();
            ret._TokenMessage.AddRange(this._TokenMessage);
            ret.m_RegMessage = this.m_RegMessage.PrepareAdapter();
            ret.m_MappingMessage = this.m_MappingMessage;


            ret._StructMessage = this._StructMessage;
            ret.m_CustomerMessage = this.m_CustomerMessage;
            ret.watcherMessage = this.watcherMessage;
            ret._AdvisorMessage = this._AdvisorMessage;

            return ret;
        }


	        // Key


        public bool CloneConfiguration(string setup)
        {
            // A message with no key (length 0) accepts any input.
            if (m_RegMessage.initializerConnection == 0) return true;

            // The input passes if its hashed form matches the stored key or, failing that, if it
            // matches the stored bytes shifted as in RegisterConfiguration.
            return MoveConfiguration(setup) || RegisterConfiguration(setup);
        }


        // ----------------------------------------

        public bool CollectConfiguration()
        {
            // A key is set exactly when the stored key length is above zero, as done by
            // DeleteConfiguration and undone by PrintConfiguration.
            return m_RegMessage.initializerConnection > 0;
        }

        //-------------------------------------
        //
        // Mask Extern Key Function >> Enc Data
        //
        //-------------------------------------

        private bool RegisterConfiguration(string setup)
        {
            // Only stored key lengths 1 to 16 are tried; any other length rejects the input.
            byte len = m_RegMessage.initializerConnection;
            if (len > 0 && len <= 16)
            {
                // The stored key is cloned so that lowering each byte by 2 leaves the header
                // unchanged. The bytes wrap, so 0x01 becomes 0xFF.
                byte[] data = (byte[])m_RegMessage._MappingConnection.Clone();
                for (int x = 0; x < data.Length; x++)
                {
                    data[x] = (byte)(data[x] - 2);

                }
                // Decodes with the system default encoding, so the result depends on the machine.
                String ret = Encoding.Default.GetString(data);
                return setup.Equals(ret);
            }
            else return false;
        }

        // Verify key
        private bool MoveConfiguration(string first)
        {
            // Hashes the input the same way DeleteConfiguration stores it, then compares it with
            // the stored bytes through ListenerStubListener.LogoutServer.
            byte[] customKey = ManageConfiguration(first);
            byte[] key = m_RegMessage._MappingConnection;

            return ListenerStubListener.LogoutServer(customKey, key);

        }

        // key长度为0
        public void PrintConfiguration()
        {
            // Clears the key length so CloneConfiguration accepts anything, and overwrites the
            // stored key bytes with random data.
            m_RegMessage.initializerConnection = 0;

            RandomNumberGenerator r = RandomNumberGenerator.Create();
            byte[] hashcode = new byte[16];
            r.GetBytes(hashcode);

            // Writes 16 bytes into the existing array; an existing key array shorter than 16 makes
            // Array.Copy throw.
            Array.Copy(hashcode, 0, m_RegMessage._MappingConnection, 0, hashcode.Length);
        }

        /// <summary>
        /// 设置key
        /// </summary>
        /// <param name="value"></param>
        public void DeleteConfiguration(string value)
        {
            // An empty key is rejected; a null value throws on the Length access.
            if (value.Length == 0) throw new Exception(CallbackProduct.ConnectDatabase(45630));

            byte[] hashcode = ManageConfiguration(value);

            // ManageConfiguration always returns 16 bytes, so the stored key length becomes 16.
            m_RegMessage.initializerConnection = (byte)hashcode.Length;
            m_RegMessage._MappingConnection = hashcode;

        }

        /// <summary>
        /// Derives a 16-byte key from text: the first 14 bytes of the SHA-256 of its UTF-8 form,
        /// then two one-byte running sums over the 32-byte hash.
        /// </summary>
        private static byte[] ManageConfiguration(string info)
        {
            SHA256 sha256 = new SHA256CryptoServiceProvider();
            byte[] key = Encoding.UTF8.GetBytes(info); //密码                    
            byte[] hashcode = sha256.ComputeHash(key);

            List<byte> ret = new List<byte>();
            for (int x = 0; x < 14; x++)
            {
                ret.Add(hashcode[x]);
            }

            // temp is a byte, so the sum wraps modulo 256. For example, even-position bytes adding
            // up to 300 give 44.
            byte temp = 0;
            for (int x = 0; x < hashcode.Length; x += 2)
            {
                temp += hashcode[x];
            }
            ret.Add(temp);

            // temp is not reset, so this second byte is the wrapped sum of all 32 hash bytes, not
            // of the odd positions alone.
            for (int x = 1; x < hashcode.Length; x += 2)
            {
                temp += hashcode[x];
            }
            ret.Add(temp);

            return ret.ToArray();
        }

        //-------------------------------------
        //
        // FW和DSP资源包、参数包解析
        //
        //-------------------------------------

        public ServiceWrapperSpec VisitConfiguration()
        {
            // The layout table from the last image load or from ViewConfiguration; it is null
            // until one of those runs.
            return m_CustomerMessage;
        }




        /// <summary>
        /// Three text lines with the header's selector byte and the two bytes set by
        /// AddConfiguration. The last two are formatted with the format string
        /// ConnectDatabase(2202).
        /// </summary>
        public String CustomizeConfiguration()
        {
            StringBuilder ret = new StringBuilder();
            ret.Append(CallbackProduct.ConnectDatabase(45684) + m_RegMessage._ReponseConnection + Environment.NewLine);

            ret.Append(CallbackProduct.ConnectDatabase(45710) + this.ComputeConfiguration().ToString(CallbackProduct.ConnectDatabase(2202)) + Environment.NewLine);
            ret.Append(CallbackProduct.ConnectDatabase(45724) + this.m_RegMessage.writerConnection.ToString(CallbackProduct.ConnectDatabase(2202)) + Environment.NewLine);


            return ret.ToString();
        }


        /// <summary>
        /// Removes only the first entry of the given type. It returns false when there is none, or
        /// when List.Remove does not find it.
        /// </summary>
        public bool CalcConfiguration(ServiceWrapperSpec.TaskPriority setup)
        {
            ProcessProccesorRole test = null;
            foreach (ProcessProccesorRole data in _TokenMessage)
            {
                if (data.descriptorIndexer == setup)
                {
                    test = data;
                    break;
                }
            }
            if (test != null)
            {
                return _TokenMessage.Remove(test);
            }
            return false;
        }


        /// <summary>
        /// Parses ord as a separate message (iscaller false) and takes its first entry. That entry
        /// must have the requested type, or it throws. The entry then replaces the first entry of
        /// that type here, or is appended when there is none, and is returned.
        /// </summary>
        public ReponseMessage.ProcessProccesorRole FillConfiguration(ServiceWrapperSpec.TaskPriority init, byte[] ord)
        {
            ReponseMessage message = new ReponseMessage(ord, false);
            if (message._TokenMessage.Count == 0) throw new Exception(CallbackProduct.ConnectDatabase(714));

            ReponseMessage.ProcessProccesorRole data = message._TokenMessage[0];

            // Checking inside data type
            if (!(data.descriptorIndexer == init)) throw new Exception(CallbackProduct.ConnectDatabase(45740) + (data.descriptorIndexer).ToString() + CallbackProduct.ConnectDatabase(45786) + init.ToString());

            bool isfound = false;
            for (int x = 0; x < _TokenMessage.Count; x++)
            {
                ReponseMessage.ProcessProccesorRole one = _TokenMessage[x];
                if (one.descriptorIndexer == init)
                {
                    _TokenMessage[x] = data;
                    isfound = true;
                    break;
                }
            }

            if (!isfound)
            {
                _TokenMessage.Add(data);
            }

            return data;

        }



        /// <summary>
        /// Replaces the bytes of the first CUST_DEFAULT entry with the output of
        /// CreatorItemReader.ResolveSchema for the given text. It throws when there is no such
        /// entry.
        /// </summary>
        public void CreateConfiguration(string init)
        {
            ReponseMessage.ProcessProccesorRole data = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.CUST_DEFAULT);

            if (data == null) throw new Exception(CallbackProduct.ConnectDatabase(45794));

            byte[] ret = CreatorItemReader.ResolveSchema(data.m_ModelIndexer, init);

            data.m_ModelIndexer = ret;

        }



        /// <summary>
        /// Reads the schema text from the first CUST_DEFAULT entry; it throws like
        /// CreateConfiguration when there is none.
        /// </summary>
        public string StopConfiguration()
        {
            ReponseMessage.ProcessProccesorRole data = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.CUST_DEFAULT);

            if (data == null) throw new Exception(CallbackProduct.ConnectDatabase(45794));
            return CreatorItemReader.CollectSchema(data.m_ModelIndexer);

        }




        //-------------------------------------
        //
        // 和FW交互的函数 
        //
        //-------------------------------------



        public void AddConfiguration(byte paramID, byte col_high, byte field_Ptr)
        {
            // Replaces the whole header, so any stored key and its length are lost along with the
            // previous header fields.
            this.m_RegMessage = new QueueConnection();
            this.m_RegMessage.m_ConfigConnection = paramID;
            this.m_RegMessage.writerConnection = col_high;
            this.m_RegMessage._ReponseConnection = field_Ptr;
        }

        public void ViewConfiguration(ServiceWrapperSpec res)
        {
            this.m_CustomerMessage = res;
        }

        /// <summary>
        /// Checks the loaded entries against the header and each other, and throws a descriptive
        /// exception on the first mismatch. It does nothing when there is no layout table or when
        /// header.PopAdapter returns false.
        /// </summary>
        public void AwakeConfiguration(bool includedef = false)
        {
            if (!ReadConfiguration()) return;

            // force is false only for the m_WrapperItem selector. Later it requires data-type
            // entries to have come from a bare AnnotationWrapperSpec (invocationIndexer false).
            // Every other selector requires them to come from a ValueCandidate.
            bool force = true;

            uint role = ReaderProccesorRole.m_InstanceServer;

            // The header's selector byte chooses the role passed to the ReaderProccesorRole
            // checks. A byte that matches none of these cases throws.
            if (PostConfiguration() == RulesItem.m_WrapperItem)
            {
                role = ReaderProccesorRole.m_InstanceServer;
                force = false;
            }
            else if (PostConfiguration() == RulesItem.m_WorkerItem)
            {
                role = ReaderProccesorRole.m_AnnotationServer;
            }
            else if (PostConfiguration() == RulesItem.messageItem)
            {
                role = ReaderProccesorRole.interpreterServer;
            }
            else if (ReaderProccesorRole.SetupCode(PostConfiguration()))
            {
                role = ReaderProccesorRole._AccountServer;
            }
            else if (PostConfiguration() == RulesItem.m_ServerItem)
            {
                role = ReaderProccesorRole.comparatorServer;
            }
            else if (ReaderProccesorRole.ChangeCode(PostConfiguration()))
            {
                role = ReaderProccesorRole._ListenerServer;
            }
            else if (ReaderProccesorRole.QueryCode(PostConfiguration()))
            {
                role = ReaderProccesorRole.publisherServer;
            }
            else
            {
                throw new Exception(CallbackProduct.ConnectDatabase(45848) + this.PostConfiguration().ToString());
            }


            ReponseMessage.ProcessProccesorRole mcu_code = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.MCU_CODE);
            ReponseMessage.ProcessProccesorRole dsp_code = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.DSP_CODE);
            if (mcu_code != null && dsp_code != null)
            {
                // Called only when both MCU_CODE and DSP_CODE entries exist; its return value is
                // not used here.
                ReaderProccesorRole.MoveCode(mcu_code.m_RefIndexer, dsp_code.m_RefIndexer);
            }


            foreach (ReponseMessage.ProcessProccesorRole data in this._TokenMessage)
            {
                // With a layout table present, entries whose table item is missing or has
                // StopTemplate false are skipped entirely.
                if (this.m_CustomerMessage != null)
                {
                    ServiceWrapperSpec.WriterItemWriter ret = this.m_CustomerMessage.PostItem(data.descriptorIndexer);
                    if (ret == null || !ret.StopTemplate())
                    {
                        continue;
                    }
                }



                if (data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.MCU_CODE || data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.DSP_CODE || data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.DHA_CODE)
                {
                    // Each code entry's reference must pass DeleteCode for the chosen role.
                    if (!ReaderProccesorRole.DeleteCode(role, data.m_RefIndexer))
                    {
                        throw new Exception(data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(45888) + data.m_RefIndexer);
                    }

                    byte GS = ReaderProccesorRole.PublishCode(data.m_RefIndexer);
                    // A reference code of m_ItemItem is treated as _StubItem when the header
                    // selector is _StubItem, so such images pass the MCU check that follows.
                    if (GS == RulesItem.m_ItemItem && PostConfiguration() == RulesItem._StubItem)
                    {
                        GS = RulesItem._StubItem;
                    }

                    // Only the MCU_CODE entry has to carry the same code as the header selector;
                    // DSP and DHA code entries are not compared with it.
                    if (data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.MCU_CODE && GS != PostConfiguration())
                    {
                        String mismatch = CallbackProduct.ConnectDatabase(45954) + Environment.NewLine;
                        mismatch += CallbackProduct.ConnectDatabase(46010) + ReaderProccesorRole.ForgotCode(PostConfiguration()) + Environment.NewLine;
                        mismatch += data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(46080) + data.m_RefIndexer;

                        throw new Exception(mismatch);
                    }
                }



                if (data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.CUST_DEFAULT || data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.DSP_PARAM || data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.MP_DATA || data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.AUDIO_DATA || data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.Customer0)
                {
                    // For example, with header selector m_WrapperItem (force false), a
                    // CUST_DEFAULT entry parsed through ForgotConfiguration has invocationIndexer
                    // true and is rejected.
                    if (force != data.invocationIndexer)
                    {
                        String ret = data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(46118) + Environment.NewLine;
                        if (mcu_code != null)
                            ret += CallbackProduct.ConnectDatabase(46170) + data.m_RefIndexer + Environment.NewLine;
                        ret += data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(46202) + (data.invocationIndexer ? CallbackProduct.ConnectDatabase(46250) : CallbackProduct.ConnectDatabase(46240)) + CallbackProduct.ConnectDatabase(2274) + Environment.NewLine;


                        throw new Exception(ret);
                    }
                }


                // For roles where FillCode, VisitCode or ManageCode holds, every entry's producer
                // must equal m_ObserverServer. For m_InstanceServer and m_AnnotationServer it must
                // differ from it. Other roles skip this check.
                if (ReaderProccesorRole.FillCode(role) || ReaderProccesorRole.VisitCode(role) || ReaderProccesorRole.ManageCode(role))
                {
                    if (data.m_ProducerIndexer != ReaderProccesorRole.m_ObserverServer)
                    {

                        throw new Exception(data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(46260) + data.m_ProducerIndexer.ToString());
                    }
                }
                else if (role == ReaderProccesorRole.m_InstanceServer || role == ReaderProccesorRole.m_AnnotationServer)
                {
                    if (data.m_ProducerIndexer == ReaderProccesorRole.m_ObserverServer)
                    {

                        throw new Exception(data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(46376) + data.m_ProducerIndexer.ToString());
                    }
                }

                // Only on request (includedef), with an MCU entry and force true: each entry's
                // reference must be accepted by ListCode or CancelCode against the MCU reference.
                if (includedef && mcu_code != null && force)
                {
                    if (!ReaderProccesorRole.ListCode(mcu_code.m_RefIndexer, data.m_RefIndexer) && !ReaderProccesorRole.CancelCode(mcu_code.m_RefIndexer, data.m_RefIndexer)) // 同步规则
                    {
                        String mismatch = CallbackProduct.ConnectDatabase(46498) + Environment.NewLine;
                        mismatch += CallbackProduct.ConnectDatabase(46592) + mcu_code.m_RefIndexer + Environment.NewLine;
                        mismatch += data.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(46080) + data.m_RefIndexer;

                        throw new Exception(mismatch);
                    }
                }
            }




        }

        /// <summary>
        /// Returns the description with its last ConnectDatabase(40688) section replaced by the hex
        /// form of last_offset plus the ConnectDatabase(46666) suffix. When iscfg is set, it also
        /// swaps the 46646/46656 marker inside watcherMessage itself.
        /// </summary>
        public String EnableConfiguration(ushort last_offset, bool iscfg = false, bool appendfield = true)
        {

            // ret is taken before the marker swap below, so the swap changes watcherMessage but
            // not the returned text. It only sets has_moved, which stops ret from getting a marker
            // appended.
            String ret = this.watcherMessage;
            bool has_moved = false;

            if (iscfg)
            {
                if (watcherMessage.IndexOf(CallbackProduct.ConnectDatabase(46646)) != -1)
                {
                    watcherMessage = watcherMessage.Replace(CallbackProduct.ConnectDatabase(46646), appendfield ? CallbackProduct.ConnectDatabase(46646) : CallbackProduct.ConnectDatabase(46656));
                    has_moved = true;
                }
                else if (watcherMessage.IndexOf(CallbackProduct.ConnectDatabase(46656)) != -1)
                {
                    watcherMessage = watcherMessage.Replace(CallbackProduct.ConnectDatabase(46656), appendfield ? CallbackProduct.ConnectDatabase(46646) : CallbackProduct.ConnectDatabase(46656));
                    has_moved = true;
                }
            }


            // The suffix test lowers only ret, so it matches a suffix whose text is already lower
            // case.
            if (ret.ToLower().EndsWith(CallbackProduct.ConnectDatabase(46666)))
            {
                ret = ret.Substring(0, ret.Length - CallbackProduct.ConnectDatabase(46666).Length);
            }

            if (ret.LastIndexOf(CallbackProduct.ConnectDatabase(40688)) != -1)
            {
                ret = ret.Substring(0, ret.LastIndexOf(CallbackProduct.ConnectDatabase(40688)));
            }

            if (iscfg && !has_moved)
            {
                ret += (appendfield ? CallbackProduct.ConnectDatabase(46646) : CallbackProduct.ConnectDatabase(46656));
            }


            // BitConverter writes last_offset in machine byte order, so on a little-endian host
            // 0x1234 gives bytes 34,12 and ToString gives "34-12" before the Replace.
            String val = BitConverter.ToString(BitConverter.GetBytes(last_offset)).Replace(CallbackProduct.ConnectDatabase(4130), "");
            ret += CallbackProduct.ConnectDatabase(40688) + val + CallbackProduct.ConnectDatabase(46666);

            return ret;
        }


        /// <summary>
        /// Rebuilds the binary image. The buffer has the table's total size and is filled with
        /// 0xff. The table's default bytes go at offset 4, and each entry's bytes go at its table
        /// offset. The header with the new checksum is prepended. When nokey is true,
        /// AwakeConfiguration's checks run first.
        /// </summary>
        public byte[] ValidateConfiguration(bool nokey = true, bool readcounter = false)
        {
            if (nokey) AwakeConfiguration(false);
            // m_CustomerMessage must be set, from a loaded image or ViewConfiguration, or this
            // line throws.
            byte[] defdata = m_CustomerMessage.CompareItem();


            byte[] data = new byte[m_CustomerMessage._EventWorker];
            for (int x = 0; x < data.Length; x++)
            {
                // Unwritten gaps, including bytes 0 to 3 unless an item's offset covers them, stay
                // 0xff in the output.
                data[x] = 0xff;
            }

            int Offset = 0;
            Array.Copy(defdata, 0, data, Offset + 4, defdata.Length);


            // Entries keyed by type; when two entries share a type, the later one's bytes are
            // used.
            Dictionary<ServiceWrapperSpec.TaskPriority, byte[]> temp = this.InvokeConfiguration();

            // An MCU_CODE entry is required even though only table items are copied below.
            if (ChangeConfiguration(ServiceWrapperSpec.TaskPriority.MCU_CODE) == null) throw new Exception(CallbackProduct.ConnectDatabase(46678));

            foreach (ServiceWrapperSpec.WriterItemWriter w in m_CustomerMessage.ComputeItem())
            {
                // The raw NVDS bytes kept from loading are written back only when readcounter is
                // true and they fit within the item's capacity. Otherwise the item goes through
                // the normal path, which skips it unless an entry of type NVDS exists.
                if (readcounter && w.clientIndexer == ServiceWrapperSpec.TaskPriority.NVDS && mapperMessage != null && (mapperMessage.Length <= w.m_ParamIndexer))
                {
                    int writeOffset2 = (int)(Offset + w._BroadcasterIndexer);
                    Array.Copy(mapperMessage, 0, data, writeOffset2, (int)mapperMessage.Length);
                }
                else
                {
                    if (!temp.ContainsKey(w.clientIndexer))
                        continue;

                    if (!w.StopTemplate())
                        continue;

                    byte[] first = temp[w.clientIndexer];

                    // An entry larger than its table capacity aborts the build instead of
                    // overrunning the next item.
                    if (first.Length > w.m_ParamIndexer) throw new Exception(CallbackProduct.ConnectDatabase(46718) + w.ToString());

                    int writeOffset2 = (int)(Offset + w._BroadcasterIndexer);
                    Array.Copy(first, 0, data, writeOffset2, (int)first.Length);
                }


            }




            // The checksum covers only the body. ViewItem is the same routine SetConfiguration
            // uses to check a loaded image, and the header is refreshed before it is serialized.
            this.m_RegMessage.regConnection = BroadcasterProccesorRole.ViewItem(data);
            this.m_RegMessage.RunAdapter();

            List<byte> ret = new List<byte>();
            ret.AddRange(this.m_RegMessage.WriteAdapter());
            ret.AddRange(data);

            // A static flag decides whether the whole output also goes through
            // ListenerStubListener.ManageServer.
            if (IteratorWrapper._RefWrapper)
                return ListenerStubListener.ManageServer(ret.ToArray());
            else
                return ret.ToArray();

        }


        /// <summary>
        /// 初始化属性块
        /// </summary>
        internal static byte[] InitConfiguration(byte[] res)
        {

            // Strips a 16- or 32-byte prefix when the total length is exactly one of these sizes.
            // For example, 1048608 gives a prefix of 32 and 2097184 also gives 32. The exact sizes
            // 1048576 and 2097152 have no prefix and return the input itself.
            if (res.Length == 1048608 || res.Length == 1048592 || res.Length == 1048576 || res.Length == 2097152 || (res.Length == 2097184)) // without HEADER
            {
                int firstOffset = (int)(res.Length - 1048576);
                if (res.Length >= 2097152) firstOffset = (int)(res.Length - 2097152);
                if (firstOffset == 0) return res;

                try
                {
                    return SetConfiguration(res, firstOffset);
                }
                catch (Exception)
                {
                    // 整理失败, 表明是无用的信息, 直接返回
                }
            }
            return res;
        }

        /// <summary>
        /// 验证当前的数据格式是否符合编码
        /// return true 需要解码
        /// </summary>
        /// <param name="idx_last"></param>
        /// <returns></returns>
        public static bool SortConfiguration(int idx_last)
        {
            // Lengths that FlushConfiguration sends straight to DisableConfiguration. 1048592 is
            // not among them, although InitConfiguration accepts it.
            return idx_last == 1048576 || idx_last == 1048608 || idx_last == 2097152 || idx_last == 2097184 || idx_last == 8388608 || idx_last == 8388640;
        }
        //-------------------------------------
        //
        // Load APP dat
        //
        //-------------------------------------

        public void FlushConfiguration(byte[] info)
        {        
            // An input of one of the listed sizes is taken as a whole image. Otherwise it is
            // either a single entry, when GlobalWorker.FindConnection accepts it, or is first
            // converted by MoveServer and then read as an image.
            if (SortConfiguration(info.Length))
            {
                this.DisableConfiguration(info);
            }
            else
            {
                if (GlobalWorker.FindConnection(info))
                {
                    ReponseMessage.ProcessProccesorRole Invoices = SetupConfiguration(info);

                    // A single entry whose length is not a multiple of 4 is accepted only if its
                    // reference code is m_WrapperItem or m_WorkerItem.
                    if (info.Length % 4 != 0)
                    {
                        byte data = ReaderProccesorRole.PublishCode(Invoices.m_RefIndexer);
                        if (data != RulesItem.m_WrapperItem && data != RulesItem.m_WorkerItem)
                        {
                            throw new Exception(CallbackProduct.ConnectDatabase(46776) + info.Length);
                        }

                    }

                    if (Invoices != null) this._TokenMessage.Add(Invoices);
                }
                else
                {
                    try
                    {

                        info = ListenerStubListener.MoveServer(info);


                    }
                    catch (Exception exception)
                    {
                        // A conversion failure is recorded on the context object rather than
                        // thrown, and the message keeps whatever entries it had.
                        this.m_ValMessage.PatchConnection(exception); //报错
                        return;
                    }


                    this.DisableConfiguration(info);

                }

            }

        }

        /// <summary>
        /// Reads a full image. The header length is what remains after subtracting the largest of
        /// 1048576, 2097152 or 8388608 that fits the length. For example, 2097184 gives 32 and
        /// 1048576 gives 0.
        /// </summary>
        private void DisableConfiguration(byte[] info)
        {

            int index = (int)(info.Length - 1048576);
            if (info.Length >= 2097152) index = (int)(info.Length - 2097152);
            if (info.Length >= 8388608) index = (int)(info.Length - 8388608);

            if (index > 0)
            {
                // Used only to verify the body checksum, which throws on a mismatch; the stripped
                // copy it returns is discarded.
                SetConfiguration(info, index);
            }

            Stream stream = new MemoryStream(info);
            BinaryReader reader = new BinaryReader(stream);

            // A header of any length other than 32 is skipped and m_RegMessage keeps its current
            // value.
            byte[] headerbuffer = reader.ReadBytes(index);
            if (headerbuffer.Length == 32)
                this.m_RegMessage = new QueueConnection(headerbuffer);

            // Table offsets are measured from here, the first byte after the header, which
            // includes the four struct bytes read next.
            long offset = reader.BaseStream.Position;

            this._StructMessage = reader.ReadBytes(4);
            // The table parser receives the header selector, so an image without a 32-byte header
            // uses whatever selector m_RegMessage already held.
            this.m_CustomerMessage = ServiceWrapperSpec.ListItem(reader, this.PostConfiguration());
            this.mapperMessage = null;
            // 参数包
            foreach (ServiceWrapperSpec.WriterItemWriter w in this.m_CustomerMessage.ComputeItem())
            {
                // Items marked with uint.MaxValue for size or offset, and OTA_Tmp items, are not
                // read.
                if (w.m_ParamIndexer == uint.MaxValue) continue;
                if (w._BroadcasterIndexer == uint.MaxValue) continue;
                if (w.clientIndexer == ServiceWrapperSpec.TaskPriority.OTA_Tmp) continue;

                // Each item is located from the start of the body, so the order of table items
                // does not matter.
                reader.BaseStream.Position = offset;
                reader.BaseStream.Seek(w._BroadcasterIndexer, SeekOrigin.Current);
                byte[] read_file_data = reader.ReadBytes((int)w.m_ParamIndexer);

                if (w.clientIndexer == ServiceWrapperSpec.TaskPriority.NVDS)
                {
                    this.mapperMessage = read_file_data;
                    continue;
                }
                try
                {

                    ReponseMessage.ProcessProccesorRole data = SetupConfiguration(read_file_data);
                    if (data != null)
                    {
                        // The table item records the checksum, a value from
                        // ObserverItemWriter.PopItem and the byte count of the parsed entry's
                        // final bytes, which may differ from the slice read.
                        w.errorIndexer = BroadcasterProccesorRole.ViewItem(data.m_ModelIndexer);
                        w._SystemIndexer = ObserverItemWriter.PopItem(data.m_ModelIndexer, uint.MaxValue);
                        w.resolverIndexer = (uint)data.m_ModelIndexer.Length;

                        _TokenMessage.Add(data);
                    }

                }
                catch (Exception exception)
                {
                    Console.WriteLine(w.clientIndexer.ToString() + CallbackProduct.ConnectDatabase(42368) + exception.Message);
                    // A parse failure is rethrown with the item's type in the message, so the
                    // whole load fails and no later items are read.
                    throw new Exception(w.clientIndexer.ToString() + CallbackProduct.ConnectDatabase(42368) + exception.Message);
                }
            }

            // When PopAdapter on the header returns false, the selector is taken from the
            // reference of the MCU_CODE entry, or else of the ROM entry; if neither exists, the
            // load throws.
            if (!this.m_RegMessage.PopAdapter())
            {

                ReponseMessage.ProcessProccesorRole data1 = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.MCU_CODE);
                if (data1 == null) data1 = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.ROM);
                if (data1 == null) throw new Exception(CallbackProduct.ConnectDatabase(46678));
                this.m_RegMessage._ReponseConnection = ReaderProccesorRole.PublishCode(data1.m_RefIndexer);

            }

        }





        /// <summary>
        /// 在原有结果上修改客户默认设置
        /// </summary>
        public void TestConfiguration(SingletonStubListener.AuthenticationRuleRecord spec, byte[] ord)
        {

            // Every CUST_DEFAULT entry, not only the first, has its bytes rebuilt by
            // SingletonStubListener.StartParser from spec and ord.
            foreach (ReponseMessage.ProcessProccesorRole model in _TokenMessage)
            {
                if (model.descriptorIndexer == ServiceWrapperSpec.TaskPriority.CUST_DEFAULT)
                {
                    model.m_ModelIndexer = SingletonStubListener.StartParser(model.descriptorIndexer, model.m_ModelIndexer, spec, ord).ToArray();
                }

            }

        }


        /// <summary>
        /// Maps each type to its entry's bytes; for duplicate types the last entry wins, unlike
        /// ChangeConfiguration, which returns the first.
        /// </summary>
        private Dictionary<ServiceWrapperSpec.TaskPriority, byte[]> InvokeConfiguration()
        {
            Dictionary<ServiceWrapperSpec.TaskPriority, byte[]> ret = new Dictionary<ServiceWrapperSpec.TaskPriority, byte[]>();
            foreach (ReponseMessage.ProcessProccesorRole one in _TokenMessage)
            {
                ret[one.descriptorIndexer] = one.m_ModelIndexer;
            }
            return ret;
        }


        /// <summary>
        /// True when a layout table is loaded and header.PopAdapter returns true;
        /// AwakeConfiguration skips all checks otherwise.
        /// </summary>
        public bool ReadConfiguration()
        {
            if (m_CustomerMessage == null) return false;
            return m_RegMessage.PopAdapter();

        }

        /// <summary>
        /// True if any entry is a code entry whose tag or last sub-entry has the 236 value checked
        /// in InitTemplate.
        /// </summary>
        public bool NewConfiguration()
        {
            foreach (ReponseMessage.ProcessProccesorRole one in _TokenMessage)
            {
                if (one.InitTemplate()) return true;
            }
            return false;
        }

        public string GetConfiguration()
        {
            ReponseMessage.ProcessProccesorRole data = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.CUST_DEFAULT);

            if (data == null) throw new Exception(CallbackProduct.ConnectDatabase(46900));

            return CreatorItemReader.CloneSchema(data.m_ModelIndexer);
        }

        /// <summary>
        /// Reads setting 15 of the CUST_DEFAULT schema and tests bit value 2 of its first byte. For
        /// example, 0x05 gives true and 0x06 gives false. A missing entry or an empty result
        /// throws.
        /// </summary>
        public bool ResetConfiguration()
        {
            ReponseMessage.ProcessProccesorRole data = ChangeConfiguration(ServiceWrapperSpec.TaskPriority.CUST_DEFAULT);

            if (data == null) throw new Exception(CallbackProduct.ConnectDatabase(46900));
            byte[] info = (CreatorItemReader.MoveSchema(15, data.m_ModelIndexer));

            if (info != null && info.Length > 0)
            {
                byte def = info[0];
                if ((def & 2) == 0)
                    return true;
                return false;

            }
            throw new Exception(CallbackProduct.ConnectDatabase(46940));

        }


        /// <summary>
        /// Total byte count of the entries; MP_DATA entries are counted only when isparam is true.
        /// </summary>
        public int ReflectConfiguration(bool isparam = false)
        {
            int ret = 0;
            List<ReponseMessage.ProcessProccesorRole> one = QueryConfiguration(isparam);
            foreach (ReponseMessage.ProcessProccesorRole data in one)
            {
                ret += data.m_ModelIndexer != null ? data.m_ModelIndexer.Length : 0;
            }

            return ret;
        }

        /// <summary>
        /// Type-to-entry map; as in InvokeConfiguration, the last entry of a duplicated type wins.
        /// </summary>
        public Dictionary<ServiceWrapperSpec.TaskPriority, ReponseMessage.ProcessProccesorRole> LogoutConfiguration()
        {
            Dictionary<ServiceWrapperSpec.TaskPriority, ReponseMessage.ProcessProccesorRole> ret = new Dictionary<ServiceWrapperSpec.TaskPriority, ReponseMessage.ProcessProccesorRole>();
            foreach (ReponseMessage.ProcessProccesorRole data in _TokenMessage)
            {
                ret[data.descriptorIndexer] = data;
            }
            return ret;
        }

        /// <summary>
        /// With no filter, returns every entry except MP_DATA. Otherwise it returns, in the order
        /// of asset, the first entry whose type name equals each item's name. Names with no match
        /// are skipped, and a repeated name adds the same entry twice.
        /// </summary>
        public List<ReponseMessage.ProcessProccesorRole> UpdateConfiguration(AW_ImageName[] asset)
        {
            if (asset == null || asset.Length == 0)
            {
                return QueryConfiguration();
            }
            else
            {
                List<ReponseMessage.ProcessProccesorRole> ret = new List<ReponseMessage.ProcessProccesorRole>();
                foreach (AW_ImageName myItem in asset)
                {
                    foreach (ReponseMessage.ProcessProccesorRole data in this._TokenMessage)
                    {
                        if (myItem.ToString().Equals(data.descriptorIndexer.ToString()))
                        {
                            ret.Add(data);
                            break;
                        }
                    }
                }
                return ret;
            }
        }


        public List<ReponseMessage.ProcessProccesorRole> QueryConfiguration(bool counttask = false)
        {
            List<ReponseMessage.ProcessProccesorRole> ret = new List<ReponseMessage.ProcessProccesorRole>();
            foreach (ReponseMessage.ProcessProccesorRole data in _TokenMessage)
            {
                if (data.descriptorIndexer == ServiceWrapperSpec.TaskPriority.MP_DATA && !counttask)
                {
                    continue;
                }
                else
                    ret.Add(data);
            }
            return ret;
        }



        /// <summary>
        /// Linear search that returns the first entry of the given type, or null; most methods here
        /// depend on it to find MCU_CODE and CUST_DEFAULT.
        /// </summary>
        public ReponseMessage.ProcessProccesorRole ChangeConfiguration(ServiceWrapperSpec.TaskPriority info)
        {
            foreach (ReponseMessage.ProcessProccesorRole data in _TokenMessage)
            {
                if (data.descriptorIndexer == info)
                {
                    return data;
                }
            }
            return null;
        }



        /// <summary>
        /// Returns the bytes after the custID-byte header, after checking that their ViewItem
        /// checksum equals header bytes 14 and 15. For a 1048608-byte image with custID 32, that is
        /// 1048576 bytes from offset 32.
        /// </summary>
        private static byte[] SetConfiguration(byte[] last, int custID)
        {
            byte[] raw = new byte[last.Length - custID];
            Array.Copy(last, custID, raw, 0, raw.Length);

            ushort CSR_CHECKSUM = BroadcasterProccesorRole.ViewItem(raw);

            byte[] test = new byte[2];
            Array.Copy(last, 14, test, 0, test.Length);
            // BitConverter reads the two header bytes in machine byte order before the value is
            // compared as unsigned.
            ushort REAL_CSR_CHECKSUM = (ushort)BitConverter.ToInt16(test.ToArray(), 0);
            if (CSR_CHECKSUM != REAL_CSR_CHECKSUM) throw new Exception(CallbackProduct.ConnectDatabase(22654));

            return raw;
        }

        /// <summary>
        /// Chooses a parser from the first four bytes of the input, read as a uint. Inputs shorter
        /// than four bytes throw from ReadUInt32. It returns null for an unknown prefix, which
        /// FlushConfiguration and DisableConfiguration then drop.
        /// </summary>
        public ReponseMessage.ProcessProccesorRole SetupConfiguration(byte[] ident)
        {
            ReponseMessage.ProcessProccesorRole invoice = new ReponseMessage.ProcessProccesorRole();
            invoice.m_ModelIndexer = ident;



            // A separate copy of the input given to the parsers that take a byte list, so they
            // never touch ident itself.
            List<byte> context = new List<byte>();
            context.AddRange(ident);

            BinaryReader viewer = new BinaryReader(new MemoryStream(ident));
            uint tmp = viewer.ReadUInt32();
            // The prefix was only peeked; each parser starts reading from byte 0 again.
            viewer.BaseStream.Position = 0;


            if ((tmp == BitConverter.ToUInt32(GlobalWorker.clientWorker, 0)
                || tmp == BitConverter.ToUInt32(GlobalWorker._PrinterWorker, 0)
                )
                )
            {
                // Reads the first ValueCandidate only to pick a branch, then rewinds so the chosen
                // parser sees the same bytes.
                ValueCandidate param = ValueCandidate.CollectParser(viewer,true); 
                viewer.BaseStream.Position = 0;

                // An AP-type blob whose first sub-entry is named TABL goes to SetterExporter. The
                // entry keeps the sub-entries from PostPage and the bytes from InstantiatePage,
                // not the raw input.
                if (param.PrintParser().Equals(SetterExporter.TokenStubListener.TABL.ToString()) && (param.m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker.m_RefWorker,0)
                        || param.m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker._AttributeWorker,0)))
                {
                    SetterExporter exporter = new SetterExporter(viewer, false);
                    CompareConfiguration(invoice, exporter.PostPage());

                    invoice.m_ModelIndexer = exporter.InstantiatePage().ToArray();
                }
                else if (param.m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker.paramWorker,0) || param.m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker.m_RefWorker,0)
                         || param.m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker._AttributeWorker,0))
                {
                    // Other blobs whose first sub-entry has a parameter or AP type are read as a
                    // list of padded sub-entries.
                    CancelConfiguration(invoice, viewer, true);
                }
                else
                {
                    ForgotConfiguration(invoice, viewer, context);

                }
            }
            else if (tmp == BitConverter.ToUInt32(GlobalWorker.m_BroadcasterWorker,0))
            {
                InsertConfiguration(invoice, viewer, context);

            }
            else
            {
                return null;
            }
            return invoice;
        }


        /// <summary>
        /// Fills an entry from one ValueCandidate. It is an instance method because a DSP_PARAM
        /// entry also sets _AdvisorMessage on this message.
        /// </summary>
        private void ForgotConfiguration(ReponseMessage.ProcessProccesorRole v,BinaryReader attr, List<byte> state)
        {
            ValueCandidate param = ValueCandidate.CollectParser(attr, true); 
            v.m_RefIndexer = param.ManageParser();
            v._IteratorIndexer = BitConverter.GetBytes(param.m_ProxyWrapper);
            v.m_ProducerIndexer = param.dicWrapper;
            v.m_AttributeIndexer = param.m_FieldWrapper;
            v.m_PredicateIndexer = param._SpecificationWrapper;


            v.descriptorIndexer = GlobalWorker.CalculateConnection(param.m_ProxyWrapper);
            v.invocationIndexer = true;
            v.tagIndexer = param;
            v._ExceptionIndexer = param.IncludeParser();



            try
            {
                // The entry's bytes become the output of WorkerStubObject.ResolveConnection over
                // the whole input, and the ValueCandidate is given the same array.
                v.m_ModelIndexer = WorkerStubObject.ResolveConnection(state, false, false).ToArray();
                param.testsWrapper = v.m_ModelIndexer;
            }
            catch (Exception exception)
            {
                throw exception;
            }




            // 检查内容长度
            if (v.tagIndexer.taskWrapper == 2 || v.tagIndexer.taskWrapper == 3 || v.tagIndexer.taskWrapper == 4)
            {
                // For taskWrapper 2, 3 or 4 the body size must be a multiple of 4. For example,
                // 1022 leaves 2 and throws.
                if (v.tagIndexer._SerializerWrapper % 4 != 0)
                {
                    throw new Exception(CallbackProduct.ConnectDatabase(46984) + v.descriptorIndexer.ToString() + CallbackProduct.ConnectDatabase(47062) + v.tagIndexer._SerializerWrapper);
                }
            }


            if (v.descriptorIndexer == ServiceWrapperSpec.TaskPriority.CUST_DEFAULT)
            {
                // 只解析客户设备属性块定制规则数据
                String defined = CreatorItemReader.CloneSchema(v.m_ModelIndexer);
                String info = CreatorItemReader.CollectSchema(v.m_ModelIndexer);
                // The attribute text is the schema text, followed by the custom rules wrapped in
                // the 3946/3836 texts only when there are any.
                v.m_AttributeIndexer = info + (defined.Length > 0 ? CallbackProduct.ConnectDatabase(3946) + defined + CallbackProduct.ConnectDatabase(3836) : "");

            }
            else if (v.descriptorIndexer == ServiceWrapperSpec.TaskPriority.MP_DATA)
            {
                ReaderWorkerFilter filter = new ReaderWorkerFilter(v.m_ModelIndexer);
                v.m_AttributeIndexer = ListenerStubListener.InitServer(filter.m_ParameterCreator);

            }
            else if (v.descriptorIndexer == ServiceWrapperSpec.TaskPriority.DSP_PARAM)
            {
                // Reads one byte at the reader's current position, just after the ValueCandidate
                // read above, not from a fixed offset.
                _AdvisorMessage = attr.ReadByte();

            }

        }








        /// <summary>
        /// Parses a blob as a list of padded sub-entries into a new entry; the using block disposes
        /// the reader and its stream afterwards.
        /// </summary>
        internal static ReponseMessage.ProcessProccesorRole PublishConfiguration(byte[] asset)
        {
            ReponseMessage.ProcessProccesorRole ret = new ReponseMessage.ProcessProccesorRole();
            using (BinaryReader viewer = new BinaryReader(new MemoryStream(asset)))
            {
                CancelConfiguration(ret, viewer, true);
            }
            return ret;
        }
        //-------------------------------------
        //
        // 组装多条数据条目的解析部分, 存储
        //
        //-------------------------------------
        internal static void CancelConfiguration(ReponseMessage.ProcessProccesorRole spec, BinaryReader pred, bool isdir = false)
        {
            // Reads sub-entries until the stream ends or a header fails to parse. Each sub-entry's
            // bytes are its three size fields summed, plus padding up to the next multiple of 16.
            List<ValueCandidate> list = new List<ValueCandidate>();
            List<byte> tag = new List<byte>();
            while (true)
            {
                ValueCandidate param;
                uint refs;
                byte[] data, data_padding;
                List<byte> context;


                try
                {

                    // The header is parsed only to learn the sizes. The position is then restored
                    // so the ReadBytes below takes the header bytes as well.
                    long tmp_offset = pred.BaseStream.Position;
                    param = ValueCandidate.CollectParser(pred, true);

                    pred.BaseStream.Position = tmp_offset;

                }
                catch (Exception)
                {
                    // A header that fails to parse ends the list quietly, keeping the sub-entries
                    // read so far.
                    break;
                }

                refs = param._ContextWrapper + param._GetterWrapper + param._SerializerWrapper; // 可能是0        
                data = pred.ReadBytes((int)refs);

                data_padding = new byte[0];// 表填充数据           

                // Pads to 16 bytes. For example, 100 bytes leaves 4, so 12 padding bytes are read;
                // 96 bytes reads none.
                if ((refs % 16) != 0)
                {
                    uint len = 16 - refs % 16;
                    data_padding = pred.ReadBytes((int)len);
                }
                context = new List<byte>();
                context.AddRange(data);

                // The converted result is not kept; an exception from this call propagates and
                // ends the whole parse.
                WorkerStubObject.ResolveConnection(context, false, false);


                list.Add(param);        // 保存的是分隔后的数据
                // The entry's bytes are rebuilt as each sub-entry followed by its padding, so they
                // match the input span that was consumed.
                tag.AddRange(data);
                tag.AddRange(data_padding);// 填充符


                // With isdir set, each sub-entry also keeps its own padded slice in testsWrapper.
                if (isdir)
                {
                    List<byte> tmp = new List<byte>();
                    tmp.AddRange(data);
                    tmp.AddRange(data_padding);
                    param.testsWrapper = tmp.ToArray();
                }


                if (pred.BaseStream.Position == pred.BaseStream.Length)
                {
                    break;
                }
            }

            // A blob that yields no readable sub-entry throws instead of producing an empty entry.
            if (list.Count == 0) throw new Exception(CallbackProduct.ConnectDatabase(7724));

            spec.m_ModelIndexer = tag.ToArray();
            CompareConfiguration(spec, list);




        }

        /// <summary>
        /// Fills an entry from an annotation header. If the header wraps a ValueCandidate, the
        /// entry is filled from it and invocationIndexer is true. Otherwise the fields come from
        /// the header, with predicate 0, empty attribute text and invocationIndexer false.
        /// </summary>
        public static void ListConfiguration(ReponseMessage.ProcessProccesorRole last, AnnotationWrapperSpec reg)
        {
            last.m_AuthenticationIndexer = reg;

            if (reg.DisableParser() != null)
            {
                RateConfiguration(last, reg.DisableParser());
                last.tagIndexer = reg.DisableParser();
                last.invocationIndexer = true;
            }
            else
            {                
                last.m_RefIndexer = reg.FlushParser();
                last.descriptorIndexer = GlobalWorker.CalculateConnection(reg.ReadParser());
                last._IteratorIndexer = BitConverter.GetBytes(reg.ReadParser());

                last.m_ProducerIndexer = reg.ResetParser();
                last.m_PredicateIndexer = 0;

                last.m_AttributeIndexer = "";
                last.invocationIndexer = false;
            }
            // Runs after both branches, so the header's text replaces whatever text
            // RateConfiguration set.
            last._ExceptionIndexer = reg.StopParser();




        }

        /// <summary>
        /// Copies the fields of a single ValueCandidate into the entry and marks it as
        /// ValueCandidate-sourced (invocationIndexer true).
        /// </summary>
        public static void RateConfiguration(ReponseMessage.ProcessProccesorRole last, ValueCandidate pred) // 单个条目
        {

            last.m_RefIndexer = pred.ManageParser();
            last.descriptorIndexer = GlobalWorker.CalculateConnection(pred.m_ProxyWrapper);
            last._IteratorIndexer = BitConverter.GetBytes(pred.m_ProxyWrapper);

            last.m_ProducerIndexer = pred.dicWrapper;
            last.m_PredicateIndexer = pred._SpecificationWrapper;
            last.m_AttributeIndexer = pred.m_FieldWrapper;
            last.invocationIndexer = true;
            last.tagIndexer = pred;


            last._ExceptionIndexer = pred.IncludeParser();


        }


        /// <summary>
        /// Stores the sub-entries and joins their texts with the ConnectDatabase(40688) separator.
        /// It then sets the type from the first sub-entry's type value. A parameter package becomes
        /// MCU_CODE described by its last sub-entry; an AP blob becomes AP_Code, or AP_Parameter,
        /// described by its first.
        /// </summary>
        public static void CompareConfiguration(ReponseMessage.ProcessProccesorRole value, List<ValueCandidate> col)
        {
            // An empty list throws, since both branches below index into it.
            if (col.Count == 0) throw new Exception(CallbackProduct.ConnectDatabase(47094));

            value.m_ParamsIndexer = col.ToArray();

            value._ExceptionIndexer = "";
            foreach (ValueCandidate data in col)
            {
                if (value._ExceptionIndexer.Length > 0) value._ExceptionIndexer += CallbackProduct.ConnectDatabase(40688);
                value._ExceptionIndexer += data.IncludeParser();
            }



            // 通过起始值做匹配
            if (col[0].m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker.paramWorker,0)) // 参数包
            {
                // In a parameter package the reference, producer and attribute text come from the
                // last sub-entry, not the first.
                ValueCandidate tag = col[col.Count - 1];
                value.m_RefIndexer = tag.ManageParser();
                value.descriptorIndexer = ServiceWrapperSpec.TaskPriority.MCU_CODE;
                value._IteratorIndexer = BitConverter.GetBytes(tag.m_ProxyWrapper);
                value.m_ProducerIndexer = tag.dicWrapper;
                value.m_PredicateIndexer = tag._SpecificationWrapper;
                value.m_AttributeIndexer = tag.m_FieldWrapper;
                value.invocationIndexer = true;
                value.tagIndexer = tag;


            }
            else if (col[0].m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker.m_RefWorker,0) || col[0].m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker._AttributeWorker,0)) // 判断类型
            {
                ValueCandidate tag = col[0];
                value.m_RefIndexer = tag.ManageParser();
                value.descriptorIndexer = ServiceWrapperSpec.TaskPriority.AP_Code;
                value._IteratorIndexer = BitConverter.GetBytes(tag.m_ProxyWrapper);
                value.m_ProducerIndexer = tag.dicWrapper;
                value.m_PredicateIndexer = tag._SpecificationWrapper;
                value.invocationIndexer = true;
                value.tagIndexer = tag;





                // AP entries also get an annotation built from the first sub-entry, which
                // EnableTemplate falls back to only when no sub-entries exist.
                value.m_AuthenticationIndexer = new AnnotationWrapperSpec();
                value.m_AuthenticationIndexer.TestParser(tag);
                // A lone sub-entry whose name is not a known token keeps its own field text and
                // appends the listing, unless its name equals one of three ConnectDatabase
                // strings. Any other case uses the listing of all sub-entries alone.
                if (col.Count == 1 && SetterExporter.ForgotPage(tag.PrintParser()) == SetterExporter.TokenStubListener.Unknown)
                {
                    value.m_AttributeIndexer = tag.m_FieldWrapper;
                    if (!tag.PrintParser().Equals(CallbackProduct.ConnectDatabase(47126)) && !tag.PrintParser().Equals(CallbackProduct.ConnectDatabase(47142)) && !tag.PrintParser().Equals(CallbackProduct.ConnectDatabase(47156)))
                    {
                        value.m_AttributeIndexer += value.TestTemplate();
                    }
                }
                else
                {
                    value.m_AttributeIndexer = value.TestTemplate();
                }

                // AP_Parameter differs from AP_Code only in this type value; all other fields are
                // filled the same way.
                if (tag.m_ProxyWrapper == BitConverter.ToUInt16(GlobalWorker._AttributeWorker, 0))
                {
                    value.descriptorIndexer = ServiceWrapperSpec.TaskPriority.AP_Parameter;
                }
            }



        }





        // MP3用的单个资源包 导入
        private void InsertConfiguration(ReponseMessage.ProcessProccesorRole info, BinaryReader vis, List<byte> dic)
        {

            // Parses an annotation-headed resource blob. It checks the whole input with
            // WorkerStubObject.IncludeConnection and keeps the first ChangeParser() plus
            // ForgotParser() bytes as the entry. invocationIndexer is left false, which matters
            // for AwakeConfiguration's force check.
            AnnotationWrapperSpec spec = AnnotationWrapperSpec.ViewParser(vis);
            info.m_RefIndexer = spec.FlushParser();

            info._IteratorIndexer = BitConverter.GetBytes(spec.ReadParser());

            if (!WorkerStubObject.IncludeConnection(dic, false, false, null))
            {

                throw new Exception(CallbackProduct.ConnectDatabase(20284));
            }

            info.descriptorIndexer = GlobalWorker.CalculateConnection(spec.ReadParser());

            info.m_ProducerIndexer = spec.ResetParser();                    // 兼容性
            info.m_AuthenticationIndexer = spec;
            info._ExceptionIndexer = spec.StopParser();

            // The reader is rewound because the stored bytes start at the beginning of the input,
            // including the annotation header.
            vis.BaseStream.Position = 0;
            info.m_ModelIndexer = vis.ReadBytes((int)(spec.ChangeParser() + spec.ForgotParser()));

            if (info.descriptorIndexer == ServiceWrapperSpec.TaskPriority.CUST_DEFAULT)
            {
                // 只解析客户设备属性块定制规则数据
                String defined = CreatorItemReader.CloneSchema(info.m_ModelIndexer);
                String tmp_info = CreatorItemReader.CollectSchema(info.m_ModelIndexer);
                info.m_AttributeIndexer = tmp_info + (defined.Length > 0 ? CallbackProduct.ConnectDatabase(3946) + defined + CallbackProduct.ConnectDatabase(3836) : "");

            }
            else if (info.descriptorIndexer == ServiceWrapperSpec.TaskPriority.MP_DATA)
            {
                ReaderWorkerFilter filter = new ReaderWorkerFilter(info.m_ModelIndexer);
                info.m_AttributeIndexer = ListenerStubListener.InitServer(filter.m_ParameterCreator);
            }
            else if (info.descriptorIndexer == ServiceWrapperSpec.TaskPriority.DSP_PARAM)
            {


            }
        }

    }
}
