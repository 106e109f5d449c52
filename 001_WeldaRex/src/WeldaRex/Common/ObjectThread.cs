/*
 * Keeps an ordered list of named, typed configuration items. Each item decodes a fixed-size byte
 * slice into a value and encodes it back to bytes. Subclasses define the layout by overriding
 * ReadBroadcaster to fill the list, EnableBroadcaster to decode from a reader and FlushBroadcaster
 * to prepare for output; the base versions throw. Items are switched on by name through the two
 * name lists, and WriteBroadcaster then concatenates the bytes of the enabled items in list order.
 * Scalar items hold one unsigned byte, one signed byte or a 3-byte little-endian number, and
 * composite items split a larger block into named scalar children.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

namespace WeldaRex.Common
{
    /// <summary>
    /// 流程流程參數
    /// </summary>
    public class ObjectThread : LantaDex.Readers.RefThread
    {

        #region ---Private Members---
        /// <summary>
        /// Obtained from HelperField.CalculateError in every constructor; WriteBroadcaster sends
        /// each console line to it as well.
        /// </summary>
        private WeldaRex.Rules.HelperField m_ReaderThread;   // Logger
        #endregion

        #region --Public Members---
        /// <summary>
        /// List order is the byte order WriteBroadcaster emits, and name lookups return the first
        /// item with a matching name.
        /// </summary>
        public List<MappingAdapter> m_InstanceThread;
        /// <summary>
        /// Names that VerifyReader switches on.
        /// </summary>
        public List<string> parserThread;
        /// <summary>
        /// Names that CustomizeReader switches on.
        /// </summary>
        public List<string> _BaseThread;
        #endregion

        #region --Constructor---
        /// <summary>
        /// The lists must be allocated before DisableReader, which calls Clear on the item list.
        /// Because ReadBroadcaster is virtual, the derived override runs here before the derived
        /// constructor body has run. The base version throws, so only subclasses that override it
        /// can be constructed.
        /// </summary>
        public ObjectThread()
        {
            this.m_ReaderThread = WeldaRex.Rules.HelperField.CalculateError();
            m_InstanceThread = new List<MappingAdapter>() ;
            parserThread = new List<string>();
            _BaseThread = new List<string>();

            // Starts from an empty item list so ReadBroadcaster builds the full set from scratch.
            this.DisableReader();
            this.ReadBroadcaster(0, 0);
        }


        /// <summary>
        /// Same setup as the default constructor, but the two arguments are passed on to the
        /// subclass's ReadBroadcaster.
        /// </summary>
        public ObjectThread(byte no__last, ushort visitor)
        {
            this.m_ReaderThread = WeldaRex.Rules.HelperField.CalculateError();
            m_InstanceThread = new List<MappingAdapter>();
            parserThread = new List<string>();
            _BaseThread = new List<string>();

            this.DisableReader();
            this.ReadBroadcaster(no__last, visitor);
        }

        /// <summary>
        /// Builds the item set with ReadBroadcaster's default arguments of 0 and 0, then decodes
        /// the array through the subclass's EnableBroadcaster. The array is read from the start via
        /// a BinaryReader over a MemoryStream.
        /// </summary>
        public ObjectThread(byte[] value)
        {
            this.m_ReaderThread = WeldaRex.Rules.HelperField.CalculateError();
            m_InstanceThread = new List<MappingAdapter>();
            parserThread = new List<string>();
            _BaseThread = new List<string>();

            this.DisableReader();
            this.ReadBroadcaster();
            MemoryStream ms = new MemoryStream(value);
            BinaryReader reader = new BinaryReader(ms);
            this.EnableBroadcaster(reader);
        }
        #endregion

        /// <summary>
        /// Calls FlushBroadcaster first, then appends the encoding of each enabled item. Example:
        /// an enabled StrategyAdapter followed by an enabled ConsumerDatabasePool gives 1 + 3 = 4
        /// bytes, and a disabled item between them adds nothing. WriteReader, by contrast, counts
        /// every item.
        /// </summary>
        public virtual List<byte> WriteBroadcaster()
        {
            // The base FlushBroadcaster throws, so this only succeeds on a subclass that overrides
            // it.
            this.FlushBroadcaster();
            Console.WriteLine("---------------------------------------------");
            this.m_ReaderThread.log("---------------------------------------------");
            List<byte> buf = new List<byte>();
            
            foreach (MappingAdapter c in this.m_InstanceThread)
            {
                // Items are skipped unless VerifyReader, CustomizeReader or other code has set
                // their enabled flag.
                if (c.m_GetterAdapter == false)
                {
                    continue;
                }
                // DestroyBroadcaster throws if the item was never decoded or set, which aborts the
                // whole write.
                buf.AddRange(c.DestroyBroadcaster());
                // The log line shows the item name, its decoded value and its type tag.
                string log = "Setting " + c.name_ + " = " + c.CallBroadcaster() 
                        + " -> " + c.SetComparator();
                Console.WriteLine(log);
                this.m_ReaderThread.log(log);
            }
            this.m_ReaderThread.log("Final Size : " + buf.Count.ToString());
            this.m_ReaderThread.log("---------------------------------------------");
            Console.WriteLine("Final Size : " + buf.Count.ToString());
            Console.WriteLine("---------------------------------------------");
            return buf;
        }

        /// <summary>
        /// Hook called at the start of WriteBroadcaster. The base version throws.
        /// </summary>
        public virtual void FlushBroadcaster()
        {
            throw new Exception("FlushReader not implemented");
        }
        /// <summary>
        /// Hook that decodes item values from a reader. Only the byte[] constructor calls it.
        /// </summary>
        public virtual void EnableBroadcaster(BinaryReader init)
        {
            throw new Exception("WriteReader not implemented");
        }

        /// <summary>
        /// Hook that fills m_InstanceThread. All three constructors call it.
        /// </summary>
        public virtual void ReadBroadcaster(byte min_param = 0, ushort no_visitor = 0 )
        {
            throw new Exception("ReadReader not implemented");
        }
        /// <summary>
        /// Hook with no caller among the methods shown. The base version throws.
        /// </summary>
        public virtual void StartBroadcaster()
        {
            throw new Exception("StartReader not implemented");
        }


        /// <summary>
        /// Sums the byte length of every item, enabled or not, and throws when the list is empty.
        /// Example: a 189-byte ConfigurationCustomerObject and a 1-byte StrategyAdapter give 190.
        /// </summary>
        public int WriteReader()
        {
            if (this.m_InstanceThread.Count == 0)
                throw new Exception("Configuration not exest");

            int l = 0;
            // Count() here is the LINQ extension, and on a List it gives the same number as the
            // Count property used above.
            for (int i = 0; i < this.m_InstanceThread.Count(); i++)
            {
                l += this.m_InstanceThread[i].CompareBroadcaster();
            }
            return l;
        }

        /// <summary>
        /// Returns the first item whose name matches exactly (case-sensitive), or null when none
        /// does, because List.Find returns the default value.
        /// </summary>
        public MappingAdapter CreateReader(string reference)
        {

            return this.m_InstanceThread.Find(ele => ele.name_ == reference);
        }

        /// <summary>
        /// Decodes new bytes into an existing item chosen by name. col names the expected runtime
        /// type, and a failed lookup or a failed as-cast both surface as the cast exception. The
        /// item's own ChangeBroadcaster then enforces its length rule.
        /// </summary>
        public void PatchReader(string init, string col, byte[] tag)
        {
            // A null payload is rejected before any lookup, so the error names the item even when
            // that item does not exist.
            if (tag == null)
            {
                throw new Exception("Configuration not exest" + init);
            }


            if (col == "MockAdapter" || col == "MockAdapter")
            {
                MockAdapter item = this.CreateReader(init) as MockAdapter;
                if (item == null)
                    throw new Exception("Cast to MockItem fail on " + init);

                item.ChangeBroadcaster(tag);
            }
            else if (col == "StrategyAdapter")
            {
                StrategyAdapter item = this.CreateReader(init) as StrategyAdapter;
                if (item == null)
                    throw new Exception("Cast to StrategyItem fail on " + init);

                item.ChangeBroadcaster(tag);
            }
            else if (col == "ConsumerDatabasePool")
            {
                ConsumerDatabasePool item = this.CreateReader(init) as ConsumerDatabasePool;
                if (item == null)
                    throw new Exception("Cast to AlarmItem fail on " + init);

                item.ChangeBroadcaster(tag);
            }
            else if (col == "HelperDatabasePool")
            {
                HelperDatabasePool item = this.CreateReader(init) as HelperDatabasePool;
                if (item == null)
                    throw new Exception("Cast to PowerDivItem fail on " + init);

                item.ChangeBroadcaster(tag);
            }
            else if (col == "ConfigurationCustomerObject")
            {
                ConfigurationCustomerObject item = this.CreateReader(init) as ConfigurationCustomerObject;
                if (item == null)
                    throw new Exception("Cast to SpecificItem fail on " + init);

                item.ChangeBroadcaster(tag);
            }
            else if (col == "ManagerAdvisorMapper")
            {
                ManagerAdvisorMapper item = this.CreateReader(init) as ManagerAdvisorMapper;
                if (item == null)
                    throw new Exception("Cast to MiscItem fail on " + init);

                item.ChangeBroadcaster(tag);
            }
            else
            {
                // Any type name not matched above, ListenerRoleModel included, ends here.
                throw new Exception("Parser receive " + init + ", " + col);
            }

        }
        /// <summary>
        /// 根據SetUpFile->Use全數開啟啟用
        /// </summary>
        public void VerifyReader()
        {
            // Stops at the first name not found. Names earlier in the list stay enabled, so a
            // failure can leave the items partly switched on. Duplicate names only set the flag
            // again.
            foreach (string t in this.parserThread)
            {
                MappingAdapter c = this.CreateReader(t);
                if (c == null)
                    throw new Exception("The config does not exist " + t);

                c.m_GetterAdapter = true;
            }
        }
        /// <summary>
        /// 根據Start_config->Items Config都使用
        /// </summary>
        public void CustomizeReader()
        {
            // Same behaviour as VerifyReader, including the partial enabling when a name is
            // missing, but driven by _BaseThread.
            foreach (string t in _BaseThread)
            {
                MappingAdapter c = this.CreateReader(t);
                if (c == null)
                    throw new Exception("The config does not empty " + t);

                c.m_GetterAdapter = true;
            }
        }

        public void PopReader(string last, byte[] cust)
        {

            
        }

        /// <summary>
        /// Builds a standalone StrategyAdapter with the given name and type tag and decodes one
        /// byte into it. The result is not added to any list, and a payload whose length is not 1
        /// throws.
        /// </summary>
        public static MappingAdapter DeleteReader(string last, string selection, byte[] role)
        {
            StrategyAdapter s = null;

            s = new StrategyAdapter();
            s.name_ = last;
            // Replaces the tag the constructor set. The tag is only used in log text and error
            // messages.
            s.PrepareComparator( selection);

            s.ChangeBroadcaster(role);
            return s;
        }
        /// <summary>
        /// Same pattern for a MockAdapter. The single byte is read as signed.
        /// </summary>
        public static MappingAdapter AwakeReader (string setup, string cust, byte[] consumer)
        {
            MockAdapter m = null;
            m = new MockAdapter();
            m.name_ = setup;
            m.PrepareComparator(cust);

            m.ChangeBroadcaster(consumer);
            return m;
        }
        /// <summary>
        /// Same pattern for a HelperDatabasePool. The payload must be exactly 18 bytes.
        /// </summary>
        public static MappingAdapter LoginReader(string def, string counter, byte[] res)
        {
            HelperDatabasePool m = null;
            m = new HelperDatabasePool();
            m.name_ = def;
            m.PrepareComparator(counter);

            m.ChangeBroadcaster(res);
            return m;
        }

        /// <summary>
        /// Same pattern for a ManagerAdvisorMapper. The payload must be 18 or 27 bytes.
        /// </summary>
        public static MappingAdapter ManageReader(string i, string result, byte[] pool)
        {
            ManagerAdvisorMapper m = null;
            m = new ManagerAdvisorMapper();
            m.name_ = i;
            m.PrepareComparator(result);

            m.ChangeBroadcaster(pool);
            return m;
        }

        /// <summary>
        /// Same pattern for a ConfigurationCustomerObject. The payload must be 189 or 198 bytes.
        /// </summary>
        public static MappingAdapter MapReader(string res, string counter, byte[] temp)
        {
            ConfigurationCustomerObject s = null;
            s = new ConfigurationCustomerObject();
            s.name_ = res;
            s.PrepareComparator(counter);

            s.ChangeBroadcaster(temp);
            return s;
        }

        /// <summary>
        /// Same pattern for a ConsumerDatabasePool. The payload must be exactly 3 bytes.
        /// </summary>
        public static MappingAdapter ForgotReader(string ident, string pol, byte[] role)
        {
            ConsumerDatabasePool p = null;
            p = new ConsumerDatabasePool();
            p.name_ = ident;
            p.PrepareComparator(pol);

            p.ChangeBroadcaster(role);
            return p;
        }

        /// <summary>
        /// Protected so that only the constructors and subclasses can empty the item list.
        /// </summary>
        protected void DisableReader()
        {
            this.m_InstanceThread.Clear();
        }

        /// <summary>
        /// Sets a scalar item's value by name through AddRule. An unknown name makes CreateReader
        /// return null, so the call on it throws a NullReferenceException.
        /// </summary>
        public void GetReader(string v, int starttoken)
        {
            MappingAdapter item = this.CreateReader(v);
            item.AddRule(starttoken);
        }

        /// <summary>
        /// Reads a scalar item's value by name through FillRule. An unknown name throws in the same
        /// way as GetReader.
        /// </summary>
        public int IncludeReader(string def)
        {
            MappingAdapter item = this.CreateReader(def);
            return item.FillRule();
        }


        #region Override
        /// <summary>
        /// Lists every item, enabled or not, with its value, type tag and length, then the total
        /// length. Unlike WriteReader it does not throw on an empty list and just prints Total 0.
        /// </summary>
        public override String ToString()
        {
            StringBuilder s = new StringBuilder();

            int total = 0;
            foreach (MappingAdapter c in this.m_InstanceThread)
            {
                string t = "Item " + c.name_ + " : " + c.CallBroadcaster()
                        + " -> " + c.SetComparator() + " Len " + c.CompareBroadcaster().ToString();
                total += c.CompareBroadcaster();
                s.AppendLine(t);
            }
            s.AppendLine("Total " + total.ToString());
            s.AppendLine("---------------------------------------------");
            return s.ToString();
        }
        #endregion




        #region ***Class***
        /// <summary>
        /// Base class for one named configuration item. It holds a name, a type tag, a decoded flag
        /// and an enabled flag. Its codec methods are virtual and throw unless a subclass overrides
        /// them, and the protected constructor means it is only ever created through a subclass.
        /// </summary>
        public class MappingAdapter
        {
            #region ---Private Members---
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            string _ConfigAdapter { get; set; }
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            string specificationAdapter { get; set; }
            #endregion

            #region ---Public Members---
            /// <summary>
            /// The key for every name lookup in this file. Nothing enforces unique names, and
            /// ConfigurationCustomerObject has two children named Trigger.
            /// </summary>
            public string name_
            {
                get { return _ConfigAdapter; }
                set { _ConfigAdapter = value; }
            }
            /// <summary>
            /// Stores the type tag string that SetComparator returns for log and error text.
            /// </summary>
            public void PrepareComparator(string info) { specificationAdapter = info; }
            public string SetComparator()
            {
                return this.specificationAdapter;
            }

            /// <summary>
            /// 狀態
            /// </summary>
            public bool m_FilterAdapter;

            /// <summary>
            /// 啟用
            /// </summary>
            public bool m_GetterAdapter;
            #endregion

            #region --Constructor---
            /// <summary>
            /// A new item is neither decoded nor enabled. Each decode or value setter in the
            /// subclasses sets m_FilterAdapter, and the encoders and getters check it.
            /// </summary>
            protected MappingAdapter()
            {
                m_FilterAdapter = false;
                m_GetterAdapter = false;
            }
            #endregion

            #region ---Abstract Methods---
            /// <summary>
            /// 取buf長度
            /// </summary>
            public virtual int CompareBroadcaster()
            {
                // Encoded length in bytes. Each subclass shown overrides it, some with a fixed
                // size and ManagerAdvisorMapper with one that depends on the payload.
                throw new Exception("CallReader not implemented");
            }
            /// <summary>
            /// 取buf
            /// </summary>
            public virtual void ChangeBroadcaster(byte[] info)
            {
                // Decodes a byte array. The overrides first check the length against the item's
                // accepted sizes.
                throw new Exception("ReadBroadcaster not implemented");
            }
            /// <summary>
            /// 取byte
            /// </summary>
            public virtual UInt32 PublishBroadcaster()
            {
                // Unsigned value getter. Only StrategyAdapter and ConsumerDatabasePool return a
                // value; the composite items throw.
                throw new Exception("EnableBroadcaster not implemented");
            }
            /// <summary>
            /// 取byte
            /// </summary>
            public virtual void ChangeBroadcaster(UInt32 flags_res)
            {
                // Unsigned value setter that also marks the item as decoded.
                throw new Exception("ReadBroadcaster not implemented");
            }

            public virtual int ReflectBroadcaster()
            {
                // Signed value getter. Only MockAdapter overrides it.
                throw new Exception("IncludeReader not implemented");
            }

            public virtual void UpdateBroadcaster(int next_def)
            {
                // Signed value setter. Only MockAdapter overrides it, and the composite items call
                // it to build their children.
                throw new Exception("CreateReader not implemented");
            }

            public virtual byte[] DestroyBroadcaster()
            {
                // Encodes the current value to bytes.
                throw new Exception("DestroyReader not implemented");
            }

            public virtual string CallBroadcaster()
            {
                // Text form of the value used in logs and in ToString.
                throw new Exception("DestroyReader not implemented");
            }




            #endregion


            #region --- Helper methods ---


            /// <summary>
            /// Picks the setter by runtime type: MockAdapter gets the signed setter, and
            /// StrategyAdapter and ConsumerDatabasePool get the unsigned one. Any other type
            /// throws. Example: -1 on a StrategyAdapter becomes 4294967295 after the UInt32 cast
            /// and is encoded as the byte 255.
            /// </summary>
            public void AddRule(int previous_v) 
            {
                if ( this is MockAdapter )
                {
                    this.UpdateBroadcaster (previous_v);
                }
                else if (this is StrategyAdapter || this is ConsumerDatabasePool  )
                {
                    this.ChangeBroadcaster((UInt32)previous_v);
                } 
                else
                {
                    throw new Exception("Unknow instance CreateRule" + this.SetComparator());
                }
            }

            /// <summary>
            /// The reverse of AddRule. An unsigned value is cast back to int, so values above
            /// Int32.MaxValue come back negative.
            /// </summary>
            public int FillRule() 
            {
                if (this is MockAdapter)
                {
                    return this.ReflectBroadcaster(  );
                }
                else if (this is StrategyAdapter || this is ConsumerDatabasePool  )
                {
                    return (int)this.PublishBroadcaster();
                }
                else
                {
                    throw new Exception("Unknow instance CreateRule" + this.SetComparator());
                }
            }
            #endregion
        }

        /// <summary>
        /// One unsigned byte held in a UInt32. It decodes from and encodes to exactly one byte.
        /// </summary>
        public class StrategyAdapter : MappingAdapter
        {
            /// <summary>
            /// Decoded value, 0 to 255 after a byte[] decode. The UInt32 setter can store more.
            /// </summary>
            public UInt32 callbackAdapter;

            public StrategyAdapter()
            {
                this.callbackAdapter = 0;
                this.PrepareComparator("StrategyAdapter");
            }

            public override int CompareBroadcaster()
            {
                return 1;
            }

            /// <summary>
            /// Only a 1-byte array is accepted. The byte is widened without a sign, so 0xFF becomes
            /// 255.
            /// </summary>
            public override void ChangeBroadcaster(byte[] key)
            {
                if (!(key.Length == this.CompareBroadcaster()))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + key.Length.ToString());
                this.callbackAdapter = (byte)key[0];
                m_FilterAdapter = true;
            }
            /// <summary>
            /// Throws until the item has been decoded or set.
            /// </summary>
            public override UInt32 PublishBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");
                return callbackAdapter;
            }

            /// <summary>
            /// Stores the full value with no range check. Only the low 8 bits reach the encoding,
            /// so 300 encodes as 44 while CallBroadcaster still shows 300.
            /// </summary>
            public override void ChangeBroadcaster(UInt32 item_low)
            {
                m_FilterAdapter = true;
                this.callbackAdapter = item_low;
            }
            /// <summary>
            /// Emits the low byte of the stored value.
            /// </summary>
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                byte[] result = new byte[1];
                result[0] = (byte)callbackAdapter;
                return result;
            }
            /// <summary>
            /// Does not check the decoded flag, so an item that was never decoded reports 0.
            /// </summary>
            public override string CallBroadcaster()
            {
                return callbackAdapter.ToString();
            }
        }

        /// <summary>
        /// One signed byte held in an Int32. It decodes from and encodes to exactly one byte.
        /// </summary>
        public class MockAdapter : MappingAdapter
        {
            public Int32 m_PrinterAdapter;

            public MockAdapter()
            {
                m_PrinterAdapter = 0;
                this.PrepareComparator("MockAdapter");
            }

            public override int CompareBroadcaster()
            {
                return 1;
            }

            /// <summary>
            /// Reinterprets the byte as signed: 0xFF becomes -1 and 0x80 becomes -128.
            /// </summary>
            public override void ChangeBroadcaster(byte[] setup)
            {
                if (!(setup.Length == this.CompareBroadcaster()))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + setup.Length.ToString());
                m_PrinterAdapter = (sbyte)setup[0];

                m_FilterAdapter = true;
            }

            /// <summary>
            /// Casting back to byte restores the original bit pattern, so -1 encodes as 0xFF.
            /// </summary>
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                byte[] result = new byte[1];
                result[0] = (byte)m_PrinterAdapter;
                return result;
            }
            public override string CallBroadcaster()
            {
                return m_PrinterAdapter.ToString();
            }

            /// <summary>
            /// Truncates through sbyte. Composites pass raw bytes here, so 200 becomes -56, which
            /// matches what the byte[] decode gives.
            /// </summary>
            public override void UpdateBroadcaster(int idx_init)
            {
                m_FilterAdapter = true;
                m_PrinterAdapter = (sbyte)idx_init;
            }
            /// <summary>
            /// Throws until the item has been decoded or set.
            /// </summary>
            public override int ReflectBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");
                return m_PrinterAdapter;
            }
        }

        /// <summary>
        /// A 3-byte little-endian unsigned number held in a UInt32.
        /// </summary>
        public class ConsumerDatabasePool : MappingAdapter
        {
            public UInt32 m_ValAdapter;

            public ConsumerDatabasePool()
            {
                this.m_ValAdapter = 0;
                this.PrepareComparator("ConsumerDatabasePool");
            }

            public override int CompareBroadcaster()
            {
                return 3;
            }

            public override void ChangeBroadcaster(byte[] def)
            {
                if (!(def.Length == this.CompareBroadcaster()))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + def.Length.ToString());
                this.m_FilterAdapter = true;
                // Least significant byte first: {0x01, 0x02, 0x03} decodes to 0x030201, which is
                // 197121.
                m_ValAdapter = (UInt32)(def[0] | (def[1] << 8) | (def[2] << 16));
            }
            public override UInt32 PublishBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");
                return m_ValAdapter;
            }

            /// <summary>
            /// Stores the full value. Encoding keeps only the low 24 bits, so 0x01000005 encodes as
            /// 05 00 00.
            /// </summary>
            public override void ChangeBroadcaster(UInt32 ID_res)
            {
                m_FilterAdapter = true;
                this.m_ValAdapter = ID_res;
            }
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                // Writes the bytes low to high, the same order the decoder reads them.
                byte[] result = new byte[3];
                result[0] = (byte)(m_ValAdapter & 0xff);
                result[1] = (byte)((m_ValAdapter >> 8) & 0xff);
                result[2] = (byte)((m_ValAdapter >> 16) & 0xff);
                return result;
            }
            public override string CallBroadcaster()
            {
                return m_ValAdapter.ToString();
            }
        }

        /// <summary>
        /// An 18-byte block split into an Order child and RangeTab1 to RangeTab17 children, each a
        /// signed-byte MockAdapter. The constructor leaves the type tag unset; LoginReader supplies
        /// one.
        /// </summary>
        public class HelperDatabasePool : MappingAdapter
        {
            /// <summary>
            /// Children built from the last decoded payload. This is null until the first decode.
            /// </summary>
            public List<MockAdapter> structAdapter;

            /// <summary>
            /// Holds the array passed to ChangeBroadcaster. The children copy their bytes at decode
            /// time, so later writes to this array do not change the encoding.
            /// </summary>
            public byte[] _SetterAdapter;

            public HelperDatabasePool()
            {
                this.structAdapter = null;
                this._SetterAdapter = null;

            }

            /// <summary>
            /// Builds a new child list each time, which drops any earlier children and edits made
            /// to them. Byte 0 goes to Order and byte i goes to RangeTab i.
            /// </summary>
            private void WriteComparator()
            {
                this.structAdapter = new List<MockAdapter>();
                MockAdapter current_item = new MockAdapter();
                current_item.name_ = "Order";
                current_item.UpdateBroadcaster(_SetterAdapter[0]);
                structAdapter.Add(current_item);

                for (int i = 1; i <= 17; i++)
                {
                    current_item = new MockAdapter();
                    current_item.name_ = "RangeTab" + i.ToString();
                    current_item.UpdateBroadcaster(_SetterAdapter[i]);
                    structAdapter.Add(current_item);
                }
            }

            public override int CompareBroadcaster()
            {
                return 18;
            }


            /// <summary>
            /// Rejects any length other than 18 before storing the array or rebuilding the
            /// children.
            /// </summary>
            public override void ChangeBroadcaster(byte[] item)
            {
                if (!(item.Length == this.CompareBroadcaster()))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + item.Length.ToString());
                _SetterAdapter = item;
                m_FilterAdapter = true;
                this.WriteComparator();
            }
            /// <summary>
            /// This type has no single scalar value. AddRule and FillRule throw for it before
            /// reaching these methods.
            /// </summary>
            public override UInt32 PublishBroadcaster()
            {
                throw new Exception("EnableBroadcaster with NNS not implemented");
            }
            public override void ChangeBroadcaster(UInt32 keyX)
            {
                throw new Exception("ReadBroadcaster with NNS not implemented");
            }
            /// <summary>
            /// Concatenates the children's encodings in list order, giving 18 bytes. Changes made
            /// to the children after decoding appear in the output.
            /// </summary>
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                List<byte> buf = new List<byte>();
                foreach (MockAdapter c in this.structAdapter)
                {
                    buf.AddRange(c.DestroyBroadcaster());
                }

                return buf.ToArray();
            }
            /// <summary>
            /// Values are separated by spaces and end with a trailing space. Before the first
            /// decode the child list is null and the loop throws.
            /// </summary>
            public override string CallBroadcaster()
            {
                StringBuilder s = new StringBuilder();

                foreach (MockAdapter c in this.structAdapter)
                {
                    s.Append(c.CallBroadcaster() + " ");
                }
                return s.ToString();
            }
        }
       

        /// <summary>
        /// An 8-byte block split into eight named signed-byte MockAdapter children, one per byte in
        /// order.
        /// </summary>
        public class ListenerRoleModel : MappingAdapter
        {
            public List<MappingAdapter> m_ContainerAdapter;

            public byte[] _CollectionAdapter;

            public ListenerRoleModel()
            {
                this.m_ContainerAdapter = null;
                this._CollectionAdapter = null;

            }
            public override int CompareBroadcaster()
            {
                return 8;
            }
            /// <summary>
            /// Builds a new child list in fixed order, so byte k always belongs to the k-th child.
            /// default_value relies on this order.
            /// </summary>
            private void CreateComparator()
            {
                this.m_ContainerAdapter = new List<MappingAdapter>();
                MappingAdapter current_item = null;

                current_item = new MockAdapter();
                current_item.name_ = "BypassBypass";
                current_item.UpdateBroadcaster(_CollectionAdapter[0]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "GlobalLapTrigger";
                current_item.UpdateBroadcaster(_CollectionAdapter[1]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "CQI";
                current_item.UpdateBroadcaster(_CollectionAdapter[2]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "MQI";
                current_item.UpdateBroadcaster(_CollectionAdapter[3]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "RoadPhase";
                current_item.UpdateBroadcaster(_CollectionAdapter[4]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "SPMPhase";
                current_item.UpdateBroadcaster(_CollectionAdapter[5]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "AccessDir";
                current_item.UpdateBroadcaster(_CollectionAdapter[6]);
                this.m_ContainerAdapter.Add(current_item);

                current_item = new MockAdapter();
                current_item.name_ = "ACM_Pos";
                current_item.UpdateBroadcaster(_CollectionAdapter[7]);
                this.m_ContainerAdapter.Add(current_item);

            }


            /// <summary>
            /// Rejects any length other than 8, then keeps the array and rebuilds the children.
            /// </summary>
            public override void ChangeBroadcaster(byte[] last)
            {
                if (!(last.Length == this.CompareBroadcaster()))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + last.Length.ToString());
                _CollectionAdapter = last;
                m_FilterAdapter = true;
                this.CreateComparator();
            }
            public override UInt32 PublishBroadcaster()
            {
                throw new Exception("FlushReader with NNS not implemented");
            }
            public override void ChangeBroadcaster(UInt32 last)
            {
                throw new Exception("EnableBroadcaster with NNS not implemented");
            }
            /// <summary>
            /// Concatenates the eight children's single bytes in order.
            /// </summary>
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                List<byte> buf = new List<byte>();
                foreach (MappingAdapter c in this.m_ContainerAdapter)
                {
                    buf.AddRange(c.DestroyBroadcaster());
                }

                return buf.ToArray();
            }
            public override string CallBroadcaster()
            {
                StringBuilder s = new StringBuilder();

                foreach (MappingAdapter c in this.m_ContainerAdapter)
                {
                    s.Append(c.CallBroadcaster() + " ");
                }
                return s.ToString();
            }

            #region Include
            /// <summary>
            /// Returns the first child with the given name, or null.
            /// </summary>
            private MappingAdapter PatchComparator (string first)
            {
                
                return this.m_ContainerAdapter.Find(ele => ele.name_ == first);
            }
            /// <summary>
            /// Sets every child to 0. It must run after a decode, because the child list is null
            /// until then.
            /// </summary>
            internal void default_value()
            {
                StrategyAdapter s = null;
                MockAdapter m = null;

                // The eight fields carry names of their own, so they are reset by position.
                for (int i = 1; i <= 8; i++)
                {
                    // The as-cast succeeds because CreateComparator only ever creates MockAdapter
                    // children.
                    m = this.m_ContainerAdapter[i - 1] as MockAdapter;
                    m.UpdateBroadcaster(0);

                }

                // No MachineID field is among the eight bytes.
                s = this.PatchComparator("MachineID") as StrategyAdapter;
                // The null-conditional call makes a missing name a no-op instead of an exception.
                s?.ChangeBroadcaster(0);
            }
            #endregion
        }

        /// <summary>
        /// An 18- or 27-byte block. It always has Order and RangeTab1 to RangeTab17 as signed
        /// bytes. A 27-byte payload adds GlobalLapID1 to GlobalLapID8 as signed bytes and MachineID
        /// as an unsigned byte.
        /// </summary>
        public class ManagerAdvisorMapper : MappingAdapter
        {
            public List<MappingAdapter> _InterpreterAdapter;  

            public byte[] templateAdapter;


            public ManagerAdvisorMapper()
            {
                this._InterpreterAdapter = null;
                this.templateAdapter = null;
            }
            /// <summary>
            /// Rebuilds the child list from templateAdapter. Bytes 0 to 17 always produce 18
            /// children, and the extended block adds 9 more.
            /// </summary>
            private void VerifyComparator()
            {
                this._InterpreterAdapter = new List<MappingAdapter>();
                MockAdapter m = new MockAdapter();
                m.name_ = "Order";
                m.UpdateBroadcaster(templateAdapter[0]);
                _InterpreterAdapter.Add(m);

                for (int i = 1; i <= 17; i++)
                {
                    m = new MockAdapter();
                    m.name_ = "RangeTab" + i.ToString();
                    m.UpdateBroadcaster(templateAdapter[i]);
                    _InterpreterAdapter.Add(m);
                }

                // After the length check in ChangeBroadcaster, "longer than 18" can only mean 27.
                if (templateAdapter.Length > 18)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        m = new MockAdapter();
                        m.name_ = "GlobalLapID" + i.ToString();
                        // i + 17 maps GlobalLapID1 to byte 18 and GlobalLapID8 to byte 25.
                        m.UpdateBroadcaster(templateAdapter[i + 17]);
                        _InterpreterAdapter.Add(m);
                    }
                    StrategyAdapter s = new StrategyAdapter();
                    s.name_ = "MachineID";
                    // A byte argument binds to the UInt32 overload of ChangeBroadcaster, so byte
                    // 26 is stored unsigned.
                    s.ChangeBroadcaster(templateAdapter[26]);
                    _InterpreterAdapter.Add(s);
                }
            }

            /// <summary>
            /// Reports 27 before any decode and the actual payload length after one. Example:
            /// WriteReader on an item that was never decoded counts 27 bytes.
            /// </summary>
            public override int CompareBroadcaster()
            {
                if (templateAdapter == null)
                {
                    return 27;
                }
                else if (templateAdapter.Length == 18)
                {
                    return 18;
                }
                else
                    return 27; 
            }


            /// <summary>
            /// Only 18 or 27 bytes are accepted. The array is kept, and its length then drives
            /// CompareBroadcaster and the child layout.
            /// </summary>
            public override void ChangeBroadcaster(byte[] instance)
            {
                if (!(instance.Length == 18 || instance.Length == 27))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + instance.Length.ToString());
                templateAdapter = instance;
                m_FilterAdapter = true;
                this.VerifyComparator();
            }
            public override UInt32 PublishBroadcaster()
            {
                throw new Exception("FlushReader with NNS not implemented");
            }
            public override void ChangeBroadcaster(UInt32 initY)
            {
                throw new Exception("EnableBroadcaster with NNS not implemented");
            }
            /// <summary>
            /// Emits one byte per child, so the output is 18 or 27 bytes to match the payload.
            /// </summary>
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                List<byte> buf = new List<byte>();
                foreach (MappingAdapter c in this._InterpreterAdapter)
                {
                    buf.AddRange(c.DestroyBroadcaster());
                }

                return buf.ToArray();
            }
            public override string CallBroadcaster()
            {
                StringBuilder s = new StringBuilder();

                foreach (MappingAdapter c in this._InterpreterAdapter)
                {
                    s.Append(c.CallBroadcaster() + " ");
                }
                return s.ToString();
            }
        }

        /// <summary>
        /// A 189- or 198-byte block. Byte 0 is Trigger, then 17 groups of 11 bytes, then byte 188
        /// as a second Trigger. 1 + 17 × 11 + 1 = 189, and a 198-byte payload adds eight
        /// GlobalLapID bytes and a MachineID byte.
        /// </summary>
        public class ConfigurationCustomerObject : MappingAdapter
        {
            public List<MappingAdapter> m_MerchantAdapter;
            public byte[] _ConfigurationAdapter;

            public ConfigurationCustomerObject()
            {
                this.m_MerchantAdapter = null;
                this._ConfigurationAdapter = null;
            }
            /// <summary>
            /// Fixed at 189, the base layout without the extended block.
            /// </summary>
            public override int CompareBroadcaster()
            {
                return 189;
            }

            /// <summary>
            /// Rebuilds all children from the stored payload. Two children are named Trigger, so a
            /// name lookup finds the first one.
            /// </summary>
            private void CustomizeComparator()
            {
                this.m_MerchantAdapter = new List<MappingAdapter>();
                StrategyAdapter s = new StrategyAdapter();
                s.name_ = "Trigger";
                s.ChangeBroadcaster(_ConfigurationAdapter[0]);
                m_MerchantAdapter.Add(s);

                int x = 0;
                for (int i = 1; i <= 17; i++)
                {
                    byte[] temp = new byte[11];
                    // x always equals i - 1, so group i starts at byte x × 11 + 1. Group 1 covers
                    // bytes 1 to 11 and group 17 covers bytes 177 to 187.
                    Array.Copy(_ConfigurationAdapter, x * 11 + 1, temp, 0, 11);

                    MappingAdapter m = null;
                    m = new StrategyAdapter();
                    m.name_ = "LockSLoop" + i.ToString();
                    // In each group, StrategyAdapter fields take bytes as unsigned values and
                    // MockAdapter fields reinterpret them as signed.
                    m.ChangeBroadcaster(temp[0]);
                    m_MerchantAdapter.Add(m);

                    m = new StrategyAdapter();
                    m.name_ = "LockLLoop" + i.ToString();
                    m.ChangeBroadcaster(temp[1]);
                    m_MerchantAdapter.Add(m);

                    m = new StrategyAdapter();
                    m.name_ = "TriggerTolerance" + i.ToString();
                    m.ChangeBroadcaster(temp[2]);
                    m_MerchantAdapter.Add(m);

                    m = new MockAdapter();
                    m.name_ = "LockLoopMode" + i.ToString();
                    m.UpdateBroadcaster(temp[3]);
                    m_MerchantAdapter.Add(m);

                    m = new StrategyAdapter();
                    m.name_ = "LockLoopTolerance" + i.ToString();
                    m.ChangeBroadcaster(temp[4]);
                    m_MerchantAdapter.Add(m);

                    m = new MockAdapter();
                    m.name_ = "IntergrationFilter" + i.ToString();
                    m.UpdateBroadcaster(temp[5]);
                    m_MerchantAdapter.Add(m);

                    m = new StrategyAdapter();
                    m.name_ = "RiseTime" + i.ToString();
                    m.ChangeBroadcaster(temp[6]);
                    m_MerchantAdapter.Add(m);

                    m = new MockAdapter();
                    m.name_ = "Accelerator" + i.ToString();
                    m.UpdateBroadcaster(temp[7]);
                    m_MerchantAdapter.Add(m);

                    m = new StrategyAdapter();
                    m.name_ = "FallTime" + i.ToString();
                    m.ChangeBroadcaster(temp[8]);
                    m_MerchantAdapter.Add(m);

                    m = new MockAdapter();
                    m.name_ = "Brake" + i.ToString();
                    m.UpdateBroadcaster(temp[9]);
                    m_MerchantAdapter.Add(m);

                    m = new StrategyAdapter();
                    m.name_ = "DutyCycle" + i.ToString();
                    m.ChangeBroadcaster(temp[10]);
                    m_MerchantAdapter.Add(m);



                    x++;
                }
                s = new StrategyAdapter();
                s.name_ = "Trigger";
                // The second Trigger takes the byte just after the last group.
                s.ChangeBroadcaster(_ConfigurationAdapter[188]);
                m_MerchantAdapter.Add(s);

                // Only a 198-byte payload gets here, given the length check in ChangeBroadcaster.
                if (_ConfigurationAdapter.Length > 189)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        MappingAdapter m = null;
                        m = new MockAdapter();
                        m.name_ = "GlobalLapID" + i.ToString();
                        // 188 + i maps GlobalLapID1 to byte 189 and GlobalLapID8 to byte 196.
                        m.UpdateBroadcaster(_ConfigurationAdapter[188 + i]);
                        m_MerchantAdapter.Add(m);
                    }
                    s = new StrategyAdapter();
                    s.name_ = "MachineID";
                    s.ChangeBroadcaster(_ConfigurationAdapter[197]);
                    m_MerchantAdapter.Add(s);
                }
            }
            /// <summary>
            /// Read
            /// </summary>
            public override void ChangeBroadcaster(byte[] value)
            {
                // Only 189 or 198 bytes are accepted. The array is kept and the children are
                // rebuilt from it.
                if (!(value.Length == 198 || value.Length == 189))
                    throw new Exception("ReadBroadcaster with invalid byte[] length" + value.Length.ToString());
                _ConfigurationAdapter = value;
                m_FilterAdapter = true;
                this.CustomizeComparator();
            }
            public override UInt32 PublishBroadcaster()
            {
                throw new Exception("FlushReader with NNS not implemented");
            }
            public override void ChangeBroadcaster(UInt32 idxtask)
            {
                throw new Exception("EnableBroadcaster with NNS not implemented");
            }
            /// <summary>
            /// Concatenates one byte per child: 189 bytes, or 198 with the extended block.
            /// </summary>
            public override byte[] DestroyBroadcaster()
            {
                if (!m_FilterAdapter)
                    throw new Exception("Instance has not been initialized.");

                List<byte> buf = new List<byte>();
                foreach (MappingAdapter c in this.m_MerchantAdapter)
                {
                    buf.AddRange(c.DestroyBroadcaster());
                }

                return buf.ToArray();
            }
            public override string CallBroadcaster()
            {
                StringBuilder s = new StringBuilder();

                foreach (MappingAdapter c in this.m_MerchantAdapter)
                {
                    s.Append(c.CallBroadcaster() + " ");

                }

                return s.ToString();
            }

            #region Include
            /// <summary>
            /// Returns the first child with the given name, or null.
            /// </summary>
            private MappingAdapter PopComparator (string init)
            {
                return this.m_MerchantAdapter.Find(ele => ele.name_ == init);
            }
            /// <summary>
            /// Writes fixed default values into every child by name. It must run after a decode,
            /// because the child list is null until then.
            /// </summary>
            internal void default_value()
            {
                StrategyAdapter s = null;
                MockAdapter m = null;

                // Find returns the first child named Trigger, which comes from byte 0.
                s = this.PopComparator("Trigger") as StrategyAdapter;
                s.ChangeBroadcaster(6);
                int x = 0;
                for (int i = 1; i <= 17; i++)
                {
                    s = this.PopComparator("LockSLoop" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(20);

                    s = this.PopComparator("LockLLoop" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(20);

                    s = this.PopComparator("TriggerTolerance" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(90);

                    m = this.PopComparator("LockLoopMode" + i.ToString()) as MockAdapter;
                    m.UpdateBroadcaster(0);

                    s = this.PopComparator("LockLoopTolerance" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(80);

                    m = this.PopComparator("IntergrationFilter" + i.ToString()) as MockAdapter;
                    m.UpdateBroadcaster(0);

                    s = this.PopComparator("RiseTime" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(50);

                    m = this.PopComparator("Accelerator" + i.ToString()) as MockAdapter;
                    m.UpdateBroadcaster(0);

                    s = this.PopComparator("FallTime" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(0);

                    m = this.PopComparator("Brake" + i.ToString()) as MockAdapter;
                    m.UpdateBroadcaster(0);

                    s = this.PopComparator("DutyCycle" + i.ToString()) as StrategyAdapter;
                    s.ChangeBroadcaster(127);
                    x++;
                }

                // FindLast reaches the second Trigger, which comes from byte 188. PopComparator
                // would return the first one instead.
                s = this.m_MerchantAdapter.FindLast(ele => ele.name_ == "Trigger") as StrategyAdapter;
                s.ChangeBroadcaster(11);

                // The extended fields exist only when a 198-byte payload was decoded, so this
                // check mirrors the one in CustomizeComparator.
                if (_ConfigurationAdapter.Length > 189)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        m = this.PopComparator("GlobalLapID" + i.ToString()) as MockAdapter;
                        m.UpdateBroadcaster(0);
                    }
                    s = this.PopComparator("MachineID") as StrategyAdapter;
                    s.ChangeBroadcaster(0);
                }
            }
            #endregion
        }
        #endregion


    }

}
