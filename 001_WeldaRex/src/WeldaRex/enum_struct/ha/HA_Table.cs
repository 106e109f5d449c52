/*
 * Holds a device parameter table as an ordered list of typed elements and serializes it to a byte
 * image. Elements decode fixed-size little-endian byte arrays (1, 2 or 3 bytes) or fixed layouts
 * of signed and unsigned bytes (18, 8, 18/27 or 189/198 bytes). Derived tables fill the list
 * through the virtual default_val, ReadBody and CheckSize hooks, which the base class only throws
 * from. toImageData emits only elements whose CanOutput flag is set, and the
 * enable_element_v1/v2/v3 methods set that flag from the name lists. Values are read and written
 * by element name through FindElement, UpdateElementValue and the SetValueUI/GetValueUI pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// Base for concrete tables; instantiating it directly fails because every constructor calls
    /// default_val, which throws here unless a derived class overrides it.
    /// </summary>
    public class HA_Table : IHA_Table
    {
        private LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Order matters: toImageData and GetTableSize walk this list front to back, so list order
        /// is the byte order of the image.
        /// </summary>
        public List<HA_Element> _hA_Elements = new List<HA_Element>();

        /// <summary>
        /// Element names whose CanOutput flag enable_element_v1 switches on; v2 and v3 below work
        /// the same way with their own lists.
        /// </summary>
        public List<string> _ele_v1s = new List<string>();
        public List<string> _ele_v2s = new List<string>();
        public List<string> _ele_v3s = new List<string>();

        /// <summary>
        /// The virtual default_val runs from the base constructor, so a derived override executes
        /// before the derived constructor body and must not depend on fields that constructor
        /// assigns.
        /// </summary>
        public HA_Table()
        {
            clear();
            default_val();
        }

        /// <summary>
        /// Passes the counts straight to the derived default_val; the base class does not use them
        /// itself.
        /// </summary>
        public HA_Table(byte number_of_element, ushort size_of_element)
        {
            clear();
            default_val(number_of_element, size_of_element);
        }
        /// <summary>
        /// Builds the default layout first, so ReadBody can overwrite existing elements rather than
        /// having to create them.
        /// </summary>
        public HA_Table(byte[] data)
        {
            clear();
            default_val();

            // The reader wraps the caller's array; ReadBody decides how many bytes to consume and
            // in what order.
            BinaryReader binaryReader = new BinaryReader(new MemoryStream(data));
            ReadBody(binaryReader);
        }

        /// <summary>
        /// Produces the image bytes: CheckSize validates first, then the bytes of each enabled
        /// element are appended in list order, and each emitted element is echoed to the console
        /// and the log.
        /// </summary>
        public virtual List<byte> toImageData()
        {
            // Runs before any output so that a size mismatch stops the call before anything is
            // logged or returned.
            CheckSize();

            Console.WriteLine("--------------------------");
            _log.log("--------------------------");
            List<byte> lists = new List<byte>();
            foreach (HA_Element item in _hA_Elements)
            {
                // Elements with CanOutput false are skipped entirely, so the image length is the
                // sum of enabled element sizes, not GetTableSize.
                if (item.CanOutput)
                {
                    lists.AddRange(item.GetBytes());
                    var txt = "name: " + item.name_ + ", value: " + item.GetValueString() + ", type: " + item.type_;
                    Console.WriteLine(txt);
                    _log.log(txt);
                }
            }

            _log.log("table size = " + lists.Count);
            _log.log("--------------------------");
            Console.WriteLine("table size = " + lists.Count);
            Console.WriteLine("--------------------------");
            return lists;
        }

        /// <summary>
        /// CheckSize, ReadBody, default_val and set_enable_element_list are hooks a derived table
        /// must override; each base version only throws.
        /// </summary>
        public virtual void CheckSize()
        {
            throw new Exception("Implement CheckSize");
        }

        public virtual void ReadBody(BinaryReader br)
        {
            throw new Exception("Implement ReadBody");
        }



        public virtual void default_val(byte number_of_element = 0, ushort size_of_element = 0)
        {
            throw new Exception("Implement default_val");
        }

        public virtual void set_enable_element_list()
        {
            throw new Exception("Implement set_enable_element_list");
        }

        /// <summary>
        /// Sums GetByteSize over every element, enabled or not; for example a UB, a U16 and a U24
        /// give 1 + 2 + 3 = 6.
        /// </summary>
        public int GetTableSize()
        {
            // An empty list is treated as an unready table and throws instead of returning 0.
            if (_hA_Elements.Count() <= 0)
            {
                throw new Exception("data is not ready");
            }

            int sum = 0;
            for (int i = 0; i < _hA_Elements.Count(); i++)
            {
                sum = sum + _hA_Elements[i].GetByteSize();
            }

            return sum;
        }

        #region "public function"

        /// <summary>
        /// Returns the first element whose name matches exactly, or null when none does.
        /// </summary>
        public HA_Element FindElement(string name)
        {
            return _hA_Elements.Find(ele => ele.name_ == name);
        }

        /// <summary>
        /// Replaces an element's value from raw bytes, with the type string selecting which element
        /// class the named element must be; the element's own SetValue then enforces the byte
        /// length.
        /// </summary>
        public void UpdateElementValue(string name, string type, byte[] data)
        {
            if (data == null)
            {
                throw new Exception("data is not corrrect.name=" + name);
            }
            // "SB" and "S8" both mean a signed byte element.
            if (type == "SB" || type == "S8")
            {
                // The cast yields null both when the name is missing and when it belongs to a
                // different class, so asking for "U16" on a UB element reports the same "Can't
                // find element" error.
                var v = FindElement(name) as HA_Element_SB;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);

            }
            else if (type == "U8")
            {
                var v = FindElement(name) as HA_Element_UB;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);
            }
            else if (type == "U16")
            {
                var v = FindElement(name) as HA_Element_U16;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);
            }
            else if (type == "U24")
            {
                var v = FindElement(name) as HA_Element_U24;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);
            }
            else if (type == "Group")
            {
                var v = FindElement(name) as HA_Element_Group;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);
            }
            else if (type == "HA_Element_Group_WDRCT")
            {

                var v = FindElement(name) as HA_Element_Group_WDRCT;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);
            }
            else if (type == "HA_Element_Group_MEQT")
            {
                var v = FindElement(name) as HA_Element_Group_MEQT;
                if (v == null)
                {
                    throw new Exception("Can't find element. name=" + name);
                }
                v.SetValue(data);
            }
            else
            {
                throw new Exception("Unsupport element type. name=" + name + ", type=" + type);
            }
        }

        /// <summary>
        /// Switches on output for each name in _ele_v1s; it only ever sets CanOutput to true and
        /// never clears elements outside the list.
        /// </summary>
        public void enable_element_v1()
        {
            foreach (var item in _ele_v1s)
            {
                var ele = FindElement(item);
                if (ele == null)
                {
                    // Throws at the first missing name; elements already handled earlier in the
                    // loop keep CanOutput true.
                    throw new Exception("enable_element_v1 failed. name=" + item);
                }
                ele.CanOutput = true;
            }
        }

        public void enable_element_v2()
        {
            foreach (var item in _ele_v2s)
            {
                var ele = FindElement(item);
                if (ele == null)
                {
                    throw new Exception("enable_element_v2 failed. name=" + item);
                }
                ele.CanOutput = true;
            }
        }

        public void enable_element_v3()
        {
            foreach (var item in _ele_v3s)
            {
                var ele = FindElement(item);
                if (ele == null)
                {
                    throw new Exception("enable_element_v3 failed. name=" + item);
                }
                ele.CanOutput = true;
            }
        }
        #endregion "public function"

        public void SetS8ByteElement(string name, byte[] data)
        {
        }

        /// <summary>
        /// The static Add*Element helpers build one element of the matching class and fill it from
        /// raw bytes; they return it without adding it to _hA_Elements, so the caller must insert
        /// it into the list.
        /// </summary>
        public static HA_Element AddU8ByteElement(string name, string type, byte[] data)
        {
            // The initializer runs after the constructor, so the type argument replaces the
            // default type_ the constructor set.
            var ele = new HA_Element_UB()
            {
                name_ = name,
                type_ = type
            };
            // Throws unless data holds exactly one byte, so a bad size fails here rather than at
            // serialization.
            ele.SetValue(data);

            return ele;
        }

        public static HA_Element AddS8ByteElement(string name, string type, byte[] data)
        {
            var ele = new HA_Element_SB()
            {
                name_ = name,
                type_ = type
            };
            ele.SetValue(data);

            return ele;
        }

        public static HA_Element AddGroupElement(string name, string type, byte[] data)
        {
            var ele = new HA_Element_Group()
            {
                name_ = name,
                type_ = type
            };
            ele.SetValue(data);
            return ele;
        }

        public static HA_Element AddMEQTElement(string name, string type, byte[] data)
        {
            var ele = new HA_Element_Group_MEQT()
            {
                name_ = name,
                type_ = type
            };
            ele.SetValue(data);
            return ele;
        }
        public static HA_Element AddWDRCTElement(string name, string type, byte[] data)
        {
            var ele = new HA_Element_Group_WDRCT()
            {
                name_ = name,
                type_ = type
            };
            ele.SetValue(data);
            return ele;
        }

        public static HA_Element Add2BytesElement(string name, string type, byte[] data)
        {
            var ele = new HA_Element_U16()
            {
                name_ = name,
                type_ = type
            };
            ele.SetValue(data);

            return ele;
        }

        public static HA_Element Add3BytesElement(string name, string type, byte[] data)
        {
            var ele = new HA_Element_U24()
            {
                name_ = name,
                type_ = type
            };
            ele.SetValue(data);

            return ele;
        }

        /// <summary>
        /// Empties the element list; the constructors call this before default_val builds the
        /// layout.
        /// </summary>
        protected void clear()
        {
            _hA_Elements.Clear();
        }

        /// <summary>
        /// A missing name makes FindElement return null, which then raises a NullReferenceException
        /// on the call.
        /// </summary>
        public void SetValueUI(string name, int val)
        {
            this.FindElement(name).SetValueUI(val);
        }

        public int GetValueUI(string name)
        {
            return this.FindElement(name).GetValueUI();
        }

        /// <summary>
        /// Lists every element, enabled or not, with its byte size, and ends with their total; the
        /// total equals GetTableSize for a non-empty table.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int content_size = 0;
            foreach (var item in _hA_Elements)
            {
                var val = "name=" + item.name_ + ", value=" + item.GetValueString() + ", type=" + item.type_ + ", byte=" + item.GetByteSize();
                content_size = content_size + item.GetByteSize();
                sb.AppendLine(val);
            }

            sb.AppendLine("content size=" + content_size);
            sb.AppendLine("--------------");
            return sb.ToString();
        }


        #region "inner class"


        /// <summary>
        /// Base for all table entries; subclasses override only the accessors their storage
        /// supports, and the rest throw.
        /// </summary>
        public class HA_Element
        {
            /// <summary>
            /// Set by every SetValue/SetValueS override; GetBytes and the typed getters throw while
            /// it is false.
            /// </summary>
            public bool HasSetData;
            /// <summary>
            /// Chooses whether toImageData writes this element; it starts false, so elements are
            /// excluded until enabled.
            /// </summary>
            public bool CanOutput;
            public string name_ { get; set; }
            public string type_ { get; set; }

            protected HA_Element() { }


            public virtual int GetByteSize()
            {
                throw new Exception("Implement GetByteSize");
            }

            public virtual void SetValue(byte[] data)
            {
                throw new Exception("Implement SetValue");
            }

            public virtual UInt32 GetValue()
            {
                throw new Exception("Implement GetValue UInt32");
            }

            public virtual void SetValue(UInt32 val)
            {
                throw new Exception("SetValue UInt32");
            }

            public virtual int GetValueS()
            {
                throw new Exception("Implement GetValue Int32");
            }

            public virtual void SetValueS(int val)
            {
                throw new Exception("SetValue Int32");
            }

            public virtual byte[] GetBytes()
            {
                throw new Exception("Implement GetBytes");
            }

            public virtual string GetValueString()
            {
                throw new Exception("Implement GetBytes");
            }

            /// <summary>
            /// Sets a value from a plain int, choosing the signed path for SB and the unsigned path
            /// for UB, U16 and U24; group elements throw.
            /// </summary>
            public void SetValueUI(int val)
            {
                if (this is HA_Element_SB)
                {
                    this.SetValueS(val);
                }
                else if (
                    this is HA_Element_UB ||
                    this is HA_Element_U24 ||
                    this is HA_Element_U16
                )
                {
                    // Negative ints wrap when cast: -1 becomes 0xFFFFFFFF, and a UB then
                    // serializes its low byte 0xFF.
                    this.SetValue((UInt32)val);
                }
                else
                {
                    throw new Exception("not support SetValueUI for this type" + type_);
                }
            }

            /// <summary>
            /// Mirror of SetValueUI: SB returns its sign-extended value, unsigned types are cast to
            /// int, groups throw.
            /// </summary>
            public int GetValueUI()
            {
                if (this is HA_Element_SB)
                {
                    return this.GetValueS();
                }
                else if (
                  this is HA_Element_UB ||
                  this is HA_Element_U24 ||
                  this is HA_Element_U16
              )
                {
                    return (int)this.GetValue();
                }
                else
                {
                    throw new Exception("not support SetValueUI for this type" + type_);
                }
            }
        }

        /// <summary>
        /// One unsigned byte, held in a UInt32.
        /// </summary>
        public class HA_Element_UB : HA_Element
        {
            public UInt32 Value;
            public HA_Element_UB()

            {
                type_ = "UB";
            }
            public override int GetByteSize()
            {
                return 1;
            }

            /// <summary>
            /// Requires exactly one byte; an empty or longer array throws.
            /// </summary>
            public override void SetValue(byte[] data)
            {
                if (data.Length != GetByteSize())
                {
                    throw new Exception("data format is not correct. size=" + data.Length);
                }
                Value = data[0];
                HasSetData = true;
            }

            public override uint GetValue()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                return this.Value;
            }
            /// <summary>
            /// Stores the value without masking, so GetValue can return more than 255 while
            /// GetBytes keeps only the low byte; 300 serializes as 44.
            /// </summary>
            public override void SetValue(uint val)
            {
                this.HasSetData = true;
                this.Value = val;
            }


            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                byte[] bs = new byte[1] { (byte)Value };
                return bs;
            }

            public override string GetValueString()
            {
                return Value.ToString();
            }
        }

        /// <summary>
        /// One signed byte, held in an int after sign extension.
        /// </summary>
        public class HA_Element_SB : HA_Element
        {
            public int Value;
            public HA_Element_SB()

            {
                type_ = "SB";
            }
            public override int GetByteSize()
            {
                return 1;
            }

            public override void SetValue(byte[] data)
            {
                if (data.Length != GetByteSize())
                {
                    throw new Exception("data format is not correct. size=" + data.Length);
                }
                // Sign extension through sbyte: 0xFF reads as -1 and 0x80 as -128.
                Value = (sbyte)data[0];
                HasSetData = true;
            }

            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                // Casting back to byte restores the two's-complement form, so -1 serializes as
                // 0xFF.
                byte[] bs = new byte[1] { (byte)Value };
                return bs;
            }

            public override string GetValueString()
            {
                return Value.ToString();
            }

            /// <summary>
            /// The sbyte cast keeps only the low byte: 200 is stored as -56 and 256 as 0.
            /// </summary>
            public override void SetValueS(int val)
            {
                HasSetData = true;
                Value = (sbyte)val;
            }

            public override int GetValueS()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                return this.Value;
            }
        }

        /// <summary>
        /// Two bytes, little-endian, held in a UInt32.
        /// </summary>
        public class HA_Element_U16 : HA_Element
        {
            public UInt32 ValueU16;
            public HA_Element_U16()

            {
                type_ = "U16";
            }
            public override int GetByteSize()
            {
                return 2;
            }

            public override void SetValue(byte[] data)
            {
                if (data.Length != GetByteSize())
                {
                    throw new Exception("data format is not correct. size=" + data.Length);
                }
                HasSetData = true;
                // Low byte first: {0x34, 0x12} decodes to 0x1234, which is 4660.
                ValueU16 = (UInt32)data[0] | (UInt32)data[1] << 8;
            }

            public override UInt32 GetValue()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                return this.ValueU16;
            }

            /// <summary>
            /// No range check; bits above 16 survive in ValueU16 but GetBytes drops them.
            /// </summary>
            public override void SetValue(UInt32 val)
            {
                this.HasSetData = true;
                this.ValueU16 = val;
            }

            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }
                // Writes low byte then high byte, the inverse of the decode above.
                byte[] bs = new byte[2] {
                    (byte)(ValueU16 & 0xFF),
                    (byte)((ValueU16 >> 8) & 0xFF)
                };
                return bs;
            }

            public override string GetValueString()
            {
                return ValueU16.ToString();
            }
        }

        /// <summary>
        /// Three bytes, little-endian, held in a UInt32.
        /// </summary>
        public class HA_Element_U24 : HA_Element
        {
            public UInt32 ValueU32;
            public HA_Element_U24()

            {
                type_ = "U24";
            }
            public override int GetByteSize()
            {
                return 3;
            }

            public override void SetValue(byte[] data)
            {
                if (data.Length != GetByteSize())
                {
                    throw new Exception("data format is not correct. size=" + data.Length);
                }

                HasSetData = true;
                // {0x01, 0x02, 0x03} decodes to 0x030201, which is 197121.
                ValueU32 = (UInt32)data[0] | (UInt32)data[1] << 8 | (UInt32)data[2] << 16;
            }

            public override UInt32 GetValue()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                return ValueU32;
            }
            public override void SetValue(UInt32 val)
            {
                this.HasSetData = true;
                this.ValueU32 = val;
            }

            /// <summary>
            /// Emits bits 0–23 low byte first; bits 24–31 of ValueU32 are discarded.
            /// </summary>
            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                byte[] s = new byte[3]{
                    (byte)(ValueU32 & 0xFF),
                    (byte)((ValueU32 >> 8) & 0xFF),
                    (byte)((ValueU32 >> 16) & 0xFF)
                };
                return s;
            }

            public override string GetValueString()
            {
                return ValueU32.ToString();
            }
        }

        /// <summary>
        /// An 18-byte block of signed bytes: one Overall entry followed by Band_1 through Band_17.
        /// </summary>
        public class HA_Element_Group : HA_Element
        {
            public List<HA_Element_SB> _vs;
            public byte[] _raw;

            public HA_Element_Group()
            {

            }

            /// <summary>
            /// Rebuilds _vs from _raw on every SetValue, so previous sub-elements and any edits
            /// made to them are discarded.
            /// </summary>
            private void init_val()
            {
                _vs = new List<HA_Element_SB>();

                var ele = new HA_Element_SB() { name_ = "Overall" };
                ele.SetValueS((sbyte)_raw[0]);
                _vs.Add(ele);
                // Index i reads _raw[i], so bands cover offsets 1 to 17 after Overall at offset 0.
                for (int i = 1; i <= 17; i++)
                {
                    ele = new HA_Element_SB() { name_ = "Band_" + i.ToString() };
                    ele.SetValueS((sbyte)_raw[i]);
                    _vs.Add(ele);
                }
            }

            public override int GetByteSize()
            {
                return (17 + 1) * 1;
            }

            public override void SetValue(byte[] data)
            {
                if (data.Length != GetByteSize())
                {
                    throw new Exception("data format is not correct(18). size=" + data.Length);
                }

                // Keeps the caller's array by reference; serialization reads _vs, not _raw.
                this._raw = data;

                this.HasSetData = true;

                init_val();
            }

            public override UInt32 GetValue()
            {
                throw new Exception("Not support this type");
            }
            public override void SetValue(UInt32 val)
            {
                throw new Exception("Not support this type");
            }

            /// <summary>
            /// Concatenates the sub-elements' bytes, so values changed through _vs appear in the
            /// output; the result is 18 bytes.
            /// </summary>
            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                List<byte> r = new List<byte>();
                foreach (var item in _vs)
                {
                    r.AddRange(item.GetBytes());
                }

                return r.ToArray();
            }

            /// <summary>
            /// Values are joined with a trailing comma after each, including the last.
            /// </summary>
            public override string GetValueString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in _vs)
                {
                    sb.Append(item.GetValueString() + ",");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// An 8-byte block of signed levels, Level PEQ Band_1 through Band_8 at offsets 0 to 7.
        /// </summary>
        public class HA_Element_Group_PEQ : HA_Element
        {
            public List<HA_Element> _vs;
            public byte[] _raw;

            public HA_Element_Group_PEQ()
            {

            }
            public override int GetByteSize()
            {
                return 8;
            }

            /// <summary>
            /// Called by SetValue after the length check, so _raw has exactly eight entries here.
            /// </summary>
            private void init_val()
            {
                _vs = new List<HA_Element>();

                HA_Element ele = null;
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_1",
                };
                ele.SetValueS((sbyte)_raw[0]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_2",
                };
                ele.SetValueS((sbyte)_raw[1]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_3",
                };
                ele.SetValueS((sbyte)_raw[2]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_4",
                };
                ele.SetValueS((sbyte)_raw[3]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_5",
                };
                ele.SetValueS((sbyte)_raw[4]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_6",
                };
                ele.SetValueS((sbyte)_raw[5]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_7",
                };
                ele.SetValueS((sbyte)_raw[6]);
                _vs.Add(ele);
                ele = new HA_Element_SB()
                {
                    name_ = "Level PEQ Band_8",
                };
                ele.SetValueS((sbyte)_raw[7]);
                _vs.Add(ele);
            }
            /// <summary>
            /// Accepts only 8 bytes; on success the sub-element list is rebuilt from the new data.
            /// </summary>
            public override void SetValue(byte[] data)
            {
                if (data.Length != GetByteSize())
                {
                    throw new Exception("data format is not correct(8 ). size=" + data.Length);
                }

                this._raw = data;
                this.HasSetData = true;
                init_val();
            }

            public override UInt32 GetValue()
            {
                throw new Exception("Not support this type");
            }
            public override void SetValue(UInt32 val)
            {
                throw new Exception("Not support this type");
            }

            /// <summary>
            /// Output is rebuilt from _vs in band order, giving 8 bytes.
            /// </summary>
            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }
                List<byte> r = new List<byte>();
                foreach (var item in _vs)
                {
                    r.AddRange(item.GetBytes());
                }

                return r.ToArray();
            }

            public override string GetValueString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in _vs)
                {
                    sb.Append(item.GetValueString() + ",");
                }
                return sb.ToString();
            }
            private HA_Element FindElement(string name)
            {
                return _vs.Find(ele => ele.name_ == name);
            }

            /// <summary>
            /// Requires SetValue to have built _vs first; otherwise FindElement is called on a null
            /// list.
            /// </summary>
            internal void default_value()
            {
                for (int i = 1; i <= 8; i++)
                {
                    (this.FindElement("Level PEQ Band_" + i.ToString()) as HA_Element_SB).SetValueS(0);
                }
                // The 8-byte group holds no Reserved entry; the WDRCT 198-byte form does.
                (this.FindElement("Reserved") as HA_Element_UB)?.SetValue(0);
            }
        }


        /// <summary>
        /// Signed Overall plus Band_1–Band_17 in 18 bytes; the 27-byte form adds
        /// PEQ_Band_1–PEQ_Band_8 and one unsigned Reserved byte.
        /// </summary>
        public class HA_Element_Group_MEQT : HA_Element
        {
            public List<HA_Element> _vs;
            public byte[] _raw;

            public HA_Element_Group_MEQT()
            {

            }

            /// <summary>
            /// Builds the 18 shared entries, then the PEQ entries and Reserved only when the longer
            /// form was given.
            /// </summary>
            private void init_val()
            {
                _vs = new List<HA_Element>();

                HA_Element_SB ele = new HA_Element_SB() { name_ = "Overall" };
                ele.SetValueS((sbyte)_raw[0]);
                _vs.Add(ele);
                for (int i = 1; i <= 17; i++)
                {
                    ele = new HA_Element_SB() { name_ = "Band_" + i.ToString() };
                    ele.SetValueS((sbyte)_raw[i]);
                    _vs.Add(ele);
                }

                // SetValue only admits 18 or 27 bytes, so this branch means 27.
                if (_raw.Length > 18)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        var ele2 = new HA_Element_SB() { name_ = "PEQ_Band_" + i.ToString() };
                        // Offset i + 17 places PEQ_Band_1 at byte 18 and PEQ_Band_8 at byte 25.
                        ele2.SetValueS((sbyte)_raw[i + 17]);
                        _vs.Add(ele2);
                    }

                    // The last byte, offset 26, is kept unsigned, unlike the signed entries before
                    // it.
                    var ele3 = new HA_Element_UB() { name_ = "Reserved" };
                    ele3.SetValue(_raw[26]);
                    _vs.Add(ele3);
                }
            }
            /// <summary>
            /// Reports the length of the data that was set; before any data is set it reports 27.
            /// </summary>
            public override int GetByteSize()
            {
                if (_raw == null) return 27;
                if (_raw.Length == 18)
                {
                    return 18;
                }
                return 27;
            }
            /// <summary>
            /// Both lengths are accepted and the form is recorded by keeping the array in _raw.
            /// </summary>
            public override void SetValue(byte[] data)
            {
                if (data.Length != 18 && data.Length != 27)
                {
                    throw new Exception("data format is not correct(18 or 27). size=" + data.Length);
                }

                this._raw = data;

                this.HasSetData = true;

                init_val();
            }

            public override UInt32 GetValue()
            {
                throw new Exception("Not support this type");
            }
            public override void SetValue(UInt32 val)
            {
                throw new Exception("Not support this type");
            }

            /// <summary>
            /// Serializes the rebuilt sub-elements, giving 18 or 27 bytes to match the form that
            /// was set.
            /// </summary>
            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                List<byte> r = new List<byte>();
                foreach (var item in _vs)
                {
                    r.AddRange(item.GetBytes());
                }

                return r.ToArray();
            }

            public override string GetValueString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in _vs)
                {
                    sb.Append(item.GetValueString() + ",");
                }
                return sb.ToString();
            }
        }


        /// <summary>
        /// A 189-byte block of one shift byte, 17 bands of 11 bytes and a closing multiplier byte;
        /// the 198-byte form appends eight signed PEQ levels and a Reserved byte.
        /// </summary>
        public class HA_Element_Group_WDRCT : HA_Element
        {
            public List<HA_Element> _vs;
            public byte[] _raw;

            public HA_Element_Group_WDRCT()
            {

            }

            /// <summary>
            /// Reports the length of the bytes set (189 or 198), as GetBytes returns them; 189
            /// before any data is set.
            /// </summary>
            public override int GetByteSize()
            {
                if (_raw != null) return _raw.Length;
                // 1 + 11 × 17 + 1 = 189: the leading shift byte, 187 band bytes and the trailing
                // multiplier byte.
                return 1 + 11 * 17 + 1;
            }

            /// <summary>
            /// Decodes _raw into named sub-elements in byte order, so GetBytes reproduces the same
            /// layout.
            /// </summary>
            private void set_val()
            {
                _vs = new List<HA_Element>();

                HA_Element_UB ele = new HA_Element_UB() { name_ = "MFA Shift" };
                // Passing a byte picks the UInt32 overload of SetValue, not the byte-array one.
                ele.SetValue(_raw[0]);

                _vs.Add(ele);
                int k = 0;
                // Each band's 11 bytes are copied out in order: attack, release, then four input
                // dB/gain pairs with signed gains, then MPO.
                for (int i = 1; i <= 17; i++)
                {
                    byte[] m = new byte[11];
                    // Band block k starts at offset k × 11 + 1; band 17 (k = 16) covers offsets
                    // 177 to 187.
                    Array.Copy(_raw, k * 11 + 1, m, 0, 11);

                    HA_Element tmp = null;
                    tmp = new HA_Element_UB() { name_ = "Attack time Band_" + i.ToString() };
                    tmp.SetValue(m[0]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_UB() { name_ = "Release time Band_" + i.ToString() };
                    tmp.SetValue(m[1]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_UB() { name_ = "Input dB_1 Band_" + i.ToString() };
                    tmp.SetValue(m[2]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_SB() { name_ = "Gain_1 Band_" + i.ToString() };
                    tmp.SetValueS((sbyte)m[3]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_UB() { name_ = "Input dB_2 Band_" + i.ToString() };
                    tmp.SetValue(m[4]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_SB() { name_ = "Gain_2 Band_" + i.ToString() };
                    tmp.SetValueS((sbyte)m[5]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_UB() { name_ = "Input dB_3 Band_" + i.ToString() };
                    tmp.SetValue(m[6]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_SB() { name_ = "Gain_3 Band_" + i.ToString() };
                    tmp.SetValueS((sbyte)m[7]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_UB() { name_ = "Input dB_4 Band_" + i.ToString() };
                    tmp.SetValue(m[8]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_SB() { name_ = "Gain_4 Band_" + i.ToString() };
                    tmp.SetValueS((sbyte)m[9]);
                    _vs.Add(tmp);
                    tmp = new HA_Element_UB() { name_ = "MPO Band_" + i.ToString() };
                    tmp.SetValue(m[10]);
                    _vs.Add(tmp);
                    k++;
                }

                // Offset 188 is the byte right after the last band block.
                ele = new HA_Element_UB() { name_ = "Ges Multiplier shift" };
                ele.SetValue(_raw[188]);
                _vs.Add(ele);

                // Only the 198-byte form has this tail; SetValue admits no other length above 189.
                if (_raw.Length > 189)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        HA_Element t = null;
                        t = new HA_Element_SB() { name_ = "Level PEQ Band_" + i.ToString() };
                        // Offsets 189 to 196 hold Level PEQ Band_1 through Band_8, and Reserved
                        // follows at 197.
                        t.SetValueS((sbyte)_raw[188 + i]);
                        _vs.Add(t);
                    }

                    ele = new HA_Element_UB() { name_ = "Reserved" };
                    ele.SetValue(_raw[197]);
                    _vs.Add(ele);
                }
            }
            /// <summary>
            /// Accepts only 189 or 198 bytes; any other length throws before _raw or _vs changes.
            /// </summary>
            public override void SetValue(byte[] data)
            {
                if (data.Length != 198 && data.Length != 189)
                {
                    throw new Exception("data format is not correct(198 or 189). size=" + data.Length);
                }

                this._raw = data;

                this.HasSetData = true;

                set_val();
            }

            public override UInt32 GetValue()
            {
                throw new Exception("Not support this type");
            }
            public override void SetValue(UInt32 val)
            {
                throw new Exception("Not support this type");
            }

            /// <summary>
            /// Serializes the sub-elements in the order set_val added them, giving 189 or 198
            /// bytes.
            /// </summary>
            public override byte[] GetBytes()
            {
                if (HasSetData == false)
                {
                    throw new Exception("Raw data is empty");
                }

                List<byte> r = new List<byte>();
                foreach (var item in _vs)
                {
                    r.AddRange(item.GetBytes());
                }

                return r.ToArray();
            }

            public override string GetValueString()
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in _vs)
                {
                    sb.Append(item.GetValueString() + ",");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Returns the first sub-element with this name, or null; default_value casts the
            /// result without checking it.
            /// </summary>
            private HA_Element FindElement(string name)
            {
                return _vs.Find(ele => ele.name_ == name);
            }
            /// <summary>
            /// Writes default values into the existing sub-elements; SetValue must run first so _vs
            /// holds every named entry, and the 198-byte form also resets the PEQ levels and
            /// Reserved.
            /// </summary>
            internal void default_value()
            {
                (this.FindElement("MFA Shift") as HA_Element_UB).SetValue(6);
                int k = 0;
                for (int i = 1; i <= 17; i++)
                {
                    (this.FindElement("Attack time Band_" + i.ToString()) as HA_Element_UB).SetValue(20);
                    (this.FindElement("Release time Band_" + i.ToString()) as HA_Element_UB).SetValue(20);
                    (this.FindElement("Input dB_1 Band_" + i.ToString()) as HA_Element_UB).SetValue(90);
                    (this.FindElement("Gain_1 Band_" + i.ToString()) as HA_Element_SB).SetValueS(0);
                    (this.FindElement("Input dB_2 Band_" + i.ToString()) as HA_Element_UB).SetValue(80);
                    (this.FindElement("Gain_2 Band_" + i.ToString()) as HA_Element_SB).SetValueS(0);
                    (this.FindElement("Input dB_3 Band_" + i.ToString()) as HA_Element_UB).SetValue(50);
                    (this.FindElement("Gain_3 Band_" + i.ToString()) as HA_Element_SB).SetValueS(0);
                    (this.FindElement("Input dB_4 Band_" + i.ToString()) as HA_Element_UB).SetValue(0);
                    (this.FindElement("Gain_4 Band_" + i.ToString()) as HA_Element_SB).SetValueS(0);
                    (this.FindElement("MPO Band_" + i.ToString()) as HA_Element_UB).SetValue(127);
                    k++;
                }

                (this.FindElement("Ges Multiplier shift") as HA_Element_UB).SetValue(11);

                // Matches the set_val branch, so these names are only looked up when they were
                // created.
                if (_raw.Length > 189)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        (this.FindElement("Level PEQ Band_" + i.ToString()) as HA_Element_SB).SetValueS(0);
                    }
                    (this.FindElement("Reserved") as HA_Element_UB).SetValue(0);
                }
            }
        }
        #endregion "inner class"

    }
}
