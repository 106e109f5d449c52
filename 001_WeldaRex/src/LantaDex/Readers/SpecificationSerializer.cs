/*
 * Describes a binary message layout as an ordered list of typed field specs and converts it
 * between text values, typed arrays and packed bytes. Each InfoState holds one field: its kind,
 * its element count and its value, either as text in _ComposerState or as the typed array for its
 * kind. ComputeProcess walks the specs in order and groups them into PropertyState blocks.
 * Neighbouring bit-field (UB) specs share a block of up to 32 bits, and any other kind gets a
 * block of its own; each block is padded to whole bytes. ValidateProcess joins each block's
 * InterruptRule bytes into a packet, and FindProcess slices an incoming packet by the same blocks
 * and hands each slice to CheckRule. Text values must be turned into typed arrays or bit strings
 * by QueryRule before ValidateProcess can encode them, and PushRule turns typed arrays back into
 * cached text.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Xml.Serialization;

using WeldaRex.Services;

namespace LantaDex.Readers
{
    /// <summary>
    /// One message layout: the field specs in wire order, plus a type byte that appears in error
    /// and log text.
    /// </summary>
    public class SpecificationSerializer
    {
        #region class/struct

        /// <summary>
        /// Value kinds: UB is a bit field of _ObjectState bits, S8 to U32 are arrays of
        /// _ObjectState integers of that width, U24 holds signed 24-bit values in UInt32 slots, and
        /// STR is UTF-8 text of at most _ObjectState bytes.
        /// </summary>
        public enum FormatterStyle
        {
            UB = 0,
            S8 = 1,
            U8 = 2,
            S16 = 3,
            U16 = 4,
            U24 = 5,
            S32 = 6,
            U32 = 7,
            STR = 8,
        }

        /// <summary>
        /// One field spec and its current value, together with helpers that check, convert, copy
        /// and clear that value for the field's kind.
        /// </summary>
        public class InfoState
        {
            #region json

            /// <summary>
            /// The field's kind; it decides which storage member and which conversion every method
            /// below uses.
            /// </summary>
            public FormatterStyle m_ExceptionState;
            /// <summary>
            /// The field name, used in error messages and by ConnectProcess; QueryRule also
            /// compares it against fixed names.
            /// </summary>
            public string m_RulesState;
            /// <summary>
            /// The element count: bits for UB, bytes for STR, and array length for the integer
            /// kinds.
            /// </summary>
            public int _ObjectState;
            public string m_ReaderState;
            public string m_InstanceState;
            public string _ParserState;
            public string _BaseState;
            public string _RefState;
            /// <summary>
            /// The optional enum list for this field, written as "key=value;key=value"; an empty or
            /// null list means the field is not an enum.
            /// </summary>
            public string m_SystemState;
            public string m_StatusState;
            public string _TagState;
            public string m_ProductState;
            #endregion

            /// <summary>
            /// Typed storage: S8 uses _RuleState, S16 uses _ComparatorState and S32 uses
            /// m_SingletonState; below, U8 uses _BroadcasterState, U16 uses _WatcherState, and both
            /// U32 and U24 use m_WorkerState.
            /// </summary>
            public sbyte[] _RuleState;
            public Int16[] _ComparatorState;
            public Int32[] m_SingletonState;

            public byte[] _BroadcasterState;
            public UInt16[] _WatcherState;
            public UInt32[] m_WorkerState;

            /// <summary>
            /// The UB value as a binary string with the most significant bit first, exactly
            /// _ObjectState characters long.
            /// </summary>
            public string m_ParameterState;

            /// <summary>
            /// The text form of the value. For non-STR kinds PushRule treats it as a cache, and
            /// QueryRule parses it into the typed storage.
            /// </summary>
            public string _ComposerState;

            /// <summary>
            /// Explicit upper and lower bounds returned by ResolveRule and CollectRule; when they
            /// are null or empty, those methods derive bounds from the kind.
            /// </summary>
            public string m_PredicateState;
            public string m_AccountState;

            #region func

            /// <summary>
            /// Returns true when the storage that belongs to the current kind is null, meaning no
            /// value has been set yet. U24 has no branch here and so always reports true.
            /// </summary>
            public bool MapRule()
            {
                if (m_ExceptionState == FormatterStyle.S8)
                    return _RuleState == null;
                else if (m_ExceptionState == FormatterStyle.S16)
                    return _ComparatorState == null;
                else if (m_ExceptionState == FormatterStyle.S32)
                    return m_SingletonState == null;

                else if (m_ExceptionState == FormatterStyle.UB)
                    return m_ParameterState == null;
                else if (m_ExceptionState == FormatterStyle.U8)
                    return _BroadcasterState == null;
                else if (m_ExceptionState == FormatterStyle.U16)
                    return _WatcherState == null;
                else if (m_ExceptionState == FormatterStyle.U32)
                    return m_WorkerState == null;

                else if (m_ExceptionState == FormatterStyle.STR)
                    return _ComposerState == null;
                return true;
            }

            /// <summary>
            /// Maps the current value to its enum key. Example: with m_SystemState "Low=1;High=2",
            /// kind S16 and text "2", ListRule gives "2" and TestRule("2") gives "2", so "High" is
            /// returned. With no matching entry the value text itself comes back, and a non-enum
            /// field yields "".
            /// </summary>
            public string ForgotRule()
            {
                if (!IncludeRule()) return "";

                string value = ListRule();
                // Entries are split on ';' and blank entries are skipped. An entry without '='
                // throws with the field name, and the text before the first '=' becomes the key.
                string[] items = m_SystemState.Split(';');
                foreach (string item in items)
                {
                    if (item.Trim().Length == 0) continue;

                    int idx = item.IndexOf('=');
                    if (idx == -1) throw new Exception("errr ini2 " + m_RulesState);

                    string key = item.Substring(0, idx).Trim();
                    string val = item.Substring(idx + 1).Trim();
                    // When the value part holds a second '=', only the text after it is kept. For
                    // example, "A = x=5" gives key "A" and value "5".
                    idx = val.IndexOf('=');
                    if (idx != -1)
                        val = val.Substring(idx + 1).Trim();

                    val = TestRule(val);

                    // The comparison is an exact string match between the ListRule text and the
                    // value as normalized by TestRule.
                    if (value.Equals(val))
                        return key;
                }

                return value;
            }

            /// <summary>
            /// Builds a key to normalized value map from the enum list and throws when the list is
            /// missing or any entry fails to parse.
            /// </summary>
            public Dictionary<string, string> DisableRule()
            {
                if (!IncludeRule()) throw new Exception("This is not an enum!" + m_SystemState);

                Dictionary<string, string> resMap = new Dictionary<string, string>();

                string[] items = m_SystemState.Split(';');
                foreach (string item in items)
                {
                    if (item.Trim().Length == 0) continue;

                    int idx = item.IndexOf('=');
                    if (idx == -1) throw new Exception("errr ini2 " + m_RulesState);

                    string key = item.Substring(0, idx).Trim();
                    string val = item.Substring(idx + 1).Trim();
                    idx = val.IndexOf('=');
                    if (idx != -1)
                        val = val.Substring(idx + 1).Trim();

                    val = TestRule(val);
                    // If a key repeats, the later entry overwrites the earlier one.
                    resMap[key] = val;
                }

                return resMap;
            }

            /// <summary>
            /// Reports whether the current value appears among the enum values, comparing both
            /// after TestRule normalization; any exception is printed to the console and treated as
            /// false.
            /// </summary>
            public bool GetRule()
            {
                try
                {
                    if (m_SystemState == null || m_SystemState.Length == 0) return false;

                    // PushRule may return "" when no value is set. For numeric kinds TestRule then
                    // throws on that text, which lands in the catch below.
                    string res = TestRule(PushRule());

                    string[] items = m_SystemState.Split(';');
                    foreach (string item in items)
                    {
                        if (item.Trim().Length == 0) continue;

                        int idx = item.IndexOf('=');
                        if (idx == -1) throw new Exception("errr ini2 " + m_RulesState);

                        string key = item.Substring(0, idx).Trim();
                        string val = item.Substring(idx + 1).Trim();
                        idx = val.IndexOf('=');
                        if (idx != -1)
                            val = val.Substring(idx + 1).Trim();

                        val = TestRule(val);
                        if (val.Equals(res))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    return false;
                }
            }

            public bool IncludeRule()
            {
                if (m_SystemState == null || m_SystemState.Length == 0) return false;
                return CloneRule(m_SystemState);
            }

            /// <summary>
            /// Checks that the given enum text parses: every non-blank entry needs an '=' and a
            /// value that TestRule accepts for this field's kind. Any failure is printed and
            /// reported as false, as is blank or null input.
            /// </summary>
            public bool CloneRule(string info)
            {
                try
                {
                    if (info == null || info.Trim().Length == 0) return false;

                    string[] items = info.Split(';');
                    foreach (string item in items)
                    {
                        if (item.Trim().Length == 0) continue;

                        int idx = item.IndexOf('=');
                        if (idx == -1) throw new Exception("errr ini2 " + m_RulesState);

                        string key = item.Substring(0, idx).Trim();
                        string val = item.Substring(idx + 1).Trim();

                        idx = val.IndexOf('=');
                        if (idx != -1)
                            val = val.Substring(idx + 1).Trim();

                        // The result is discarded; only whether TestRule throws matters here.
                        TestRule(val);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                    return false;
                }
            }

            /// <summary>
            /// Returns the largest allowed value as text: m_PredicateState when it is set,
            /// otherwise a bound derived from the kind and, for UB, from the bit count.
            /// </summary>
            public string ResolveRule()
            {
                if (m_PredicateState != null && m_PredicateState.Length > 0)
                    return m_PredicateState;

                // For a 3-bit UB field this gives 2^3 - 1 = 7. The value is computed as a double,
                // so it prints without a fraction only while it stays exactly representable.
                if (m_ExceptionState == FormatterStyle.UB)
                    return (Math.Pow(2, _ObjectState) - 1).ToString();

                else if (m_ExceptionState == FormatterStyle.S8)
                    return (Math.Pow(2, 7) - 1).ToString();
                else if (m_ExceptionState == FormatterStyle.U8)
                    return (Math.Pow(2, 8) - 1).ToString();

                else if (m_ExceptionState == FormatterStyle.S16)
                    return (Math.Pow(2, 15) - 1).ToString();
                else if (m_ExceptionState == FormatterStyle.U16)
                    return (Math.Pow(2, 16) - 1).ToString();
                else if (m_ExceptionState == FormatterStyle.U24)
                    return (Math.Pow(2, 24) - 1).ToString();

                else if (m_ExceptionState == FormatterStyle.S32)
                    return (Math.Pow(2, 31) - 1).ToString();
                else if (m_ExceptionState == FormatterStyle.U32)
                    return (Math.Pow(2, 32) - 1).ToString();
                else if (m_ExceptionState == FormatterStyle.STR)
                    return "";


                // Every named kind returns above, so only a numeric value outside the enum members
                // reaches this throw.
                throw new Exception("errr sst2 " + m_ExceptionState.ToString());
            }

            /// <summary>
            /// Returns the smallest allowed value as text: m_AccountState when it is set, otherwise
            /// 0 for unsigned kinds and UB, -2^(bits-1) for signed kinds (for example "-128" for
            /// S8), and "" for STR.
            /// </summary>
            public string CollectRule()
            {
                if (m_AccountState != null && m_AccountState.Length > 0)
                    return m_AccountState;

                if (m_ExceptionState == FormatterStyle.UB)
                    return "0";

                else if (m_ExceptionState == FormatterStyle.S8)
                    return "-" + Math.Pow(2, 7).ToString();
                else if (m_ExceptionState == FormatterStyle.U8)
                    return "0";

                else if (m_ExceptionState == FormatterStyle.S16)
                    return "-" + Math.Pow(2, 15).ToString();
                else if (m_ExceptionState == FormatterStyle.U16)
                    return "0";
                else if (m_ExceptionState == FormatterStyle.U24)
                    return "0";

                else if (m_ExceptionState == FormatterStyle.S32)
                    return "-" + Math.Pow(2, 31).ToString();
                else if (m_ExceptionState == FormatterStyle.U32)
                    return "0";

                else if (m_ExceptionState == FormatterStyle.STR)
                    return "";

                throw new Exception("errr sst2 " + m_ExceptionState.ToString());
            }

            /// <summary>
            /// Copies the spec field by field. Arrays are reference types, so the copy shares the
            /// same typed arrays as this instance; _ParserState and _TagState are not assigned and
            /// stay null in the copy.
            /// </summary>
            public InfoState RateRule()
            {
                InfoState res = new InfoState();
                res.m_ExceptionState = m_ExceptionState;
                res.m_RulesState = m_RulesState;
                res._ObjectState = _ObjectState;
                res.m_ReaderState = m_ReaderState;
                res.m_InstanceState = m_InstanceState;
                res._BaseState = _BaseState;
                res._RefState = _RefState;
                res.m_SystemState = m_SystemState;
                res.m_StatusState = m_StatusState;
                res.m_ProductState = m_ProductState;

                res._RuleState = this._RuleState;
                res._ComparatorState = this._ComparatorState;
                res.m_SingletonState = this.m_SingletonState;

                res._BroadcasterState = this._BroadcasterState;
                res._WatcherState = this._WatcherState;
                res.m_WorkerState = this.m_WorkerState;

                res.m_ParameterState = this.m_ParameterState;
                res._ComposerState = this._ComposerState;
                res.m_PredicateState = this.m_PredicateState;
                res.m_AccountState = this.m_AccountState;

                return res;
            }

            /// <summary>
            /// Clears every value holder (typed arrays, bit string and text) while keeping the
            /// layout, the enum list and the bounds, so MapRule reports true afterwards.
            /// </summary>
            public void ResetRule()
            {
                this._RuleState = null;
                this._ComparatorState = null;
                this.m_SingletonState = null;

                this._BroadcasterState = null;
                this._WatcherState = null;
                this.m_WorkerState = null;

                this.m_ParameterState = null;
                this._ComposerState = null;
            }

            /// <summary>
            /// Short description (kind, name, count) used in the exception text of PropertyState.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("sst2 ").Append(m_ExceptionState)
                    .Append(" ").Append(m_RulesState)
                    .Append(" ").Append(_ObjectState);

                return sb.ToString();
            }


            /// <summary>
            /// Returns the first byte of a U8 field or the bit string of a UB field as a byte, and
            /// throws for any other kind or when no value is set.
            /// </summary>
            public byte MoveRule()
            {
                if (m_ExceptionState == FormatterStyle.U8)
                {
                    if (_BroadcasterState != null && _BroadcasterState.Length > 0)
                        return _BroadcasterState[0];
                }
                else if (m_ExceptionState == FormatterStyle.UB)
                {
                    // Parsing in base 2 overflows when the bit string holds more than 8 bits, so
                    // this only works for UB fields of up to 8 bits.
                    if (m_ParameterState != null)
                        return Convert.ToByte(m_ParameterState, 2);
                }
                throw new Exception("Err tv202");
            }

            /// <summary>
            /// Returns the first U16 element regardless of the kind, and throws when the array is
            /// null or empty.
            /// </summary>
            public UInt16 RemoveRule()
            {
                if (_WatcherState != null && _WatcherState.Length > 0)
                    return _WatcherState[0];
                else
                    throw new Exception("Err tv203");
            }

            /// <summary>
            /// Parses _ComposerState into the typed storage for the current kind. Any error is
            /// reported through HelperField and rethrown as a "Fail to Deserialize" exception that
            /// carries the name, text, kind and count. _ComposerState must be non-null for every
            /// branch.
            /// </summary>
            public void QueryRule()
            {
                try
                {
                    if (m_ExceptionState == FormatterStyle.S8)
                    {
                        // The array has _ObjectState slots; fewer items leave zeros in the rest,
                        // and more items cause an index error that is caught below.
                        _RuleState = new SByte[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        for (int i = 0; i < items.Length; i++)
                        {
                            // The item "auto", in any letter case, stands for 127, the S8 maximum.
                            if (items[i].ToLower().Equals("auto"))
                                items[i] = "127";

                            _RuleState[i] = Convert.ToSByte(items[i]);
                        }
                        // _ComposerState is non-null here, so PushRule returns it unchanged and
                        // the original text is kept.
                        _ComposerState = PushRule();
                    }
                    else if (m_ExceptionState == FormatterStyle.S16)
                    {
                        _ComparatorState = new Int16[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        for (int i = 0; i < items.Length; i++)
                        {
                            _ComparatorState[i] = Convert.ToInt16(items[i]);
                        }
                        _ComposerState = PushRule();
                    }
                    else if (m_ExceptionState == FormatterStyle.S32)
                    {
                        m_SingletonState = new Int32[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        for (int i = 0; i < items.Length; i++)
                        {
                            m_SingletonState[i] = Convert.ToInt32(items[i]);
                        }
                        _ComposerState = PushRule();
                    }
                    else if (m_ExceptionState == FormatterStyle.U8)
                    {
                        _BroadcasterState = new byte[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        // Items beyond _ObjectState are ignored for U8, as they are for U16 and
                        // U32 through the break checks below.
                        for (int i = 0; i < items.Length && i < _ObjectState; i++)
                        {
                            // For the field named "TargetCompID" whose text is exactly "char[]",
                            // items without a 0x prefix are stored as their first UTF-8 byte
                            // instead of being parsed.
                            if (m_RulesState.Equals("TargetCompID") && !items[i].ToLower().StartsWith("0x") && _ComposerState.Equals("char[]"))
                            {
                                _BroadcasterState[i] = System.Text.Encoding.UTF8.GetBytes(items[i])[0];
                            }
                            else
                                _BroadcasterState[i] = PrototypeObserverService.RegisterSerializer(items[i]);
                        }
                        _ComposerState = PushRule();
                    }
                    else if (m_ExceptionState == FormatterStyle.U16)
                    {
                        _WatcherState = new UInt16[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        for (int i = 0; i < items.Length; i++)
                        {
                            if (i >= _WatcherState.Length)
                                break;
                            _WatcherState[i] = PrototypeObserverService.FindSerializer(items[i]);
                        }
                        _ComposerState = PushRule();
                    }
                    else if (m_ExceptionState == FormatterStyle.U32)
                    {
                        m_WorkerState = new UInt32[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        for (int i = 0; i < items.Length; i++)
                        {
                            if (i >= m_WorkerState.Length)
                                break;
                            m_WorkerState[i] = PrototypeObserverService.ComputeSerializer(items[i]);
                        }
                        _ComposerState = PushRule();
                    }
                    else if (m_ExceptionState == FormatterStyle.UB)
                    {
                        // Only the first space-separated token of the text is used as the flag
                        // value.
                        if (_ComposerState.IndexOf(' ') != -1)
                            _ComposerState = _ComposerState.Split(' ')[0];

                        if (m_RulesState.Equals("MessageType"))
                        {
                            Console.WriteLine("Here");
                        }

                        // A value with a "0x" prefix, in any case, is read as hex, and anything
                        // else as decimal; both must fit in a UInt32.
                        UInt32 tv = 0;
                        if (_ComposerState.ToLower().StartsWith("0x"))
                        {
                            tv = Convert.ToUInt32(_ComposerState.Substring(2), 16);
                        }
                        else
                        {
                            tv = Convert.ToUInt32(_ComposerState);
                        }

                        // Keeps the low _ObjectState bits. For example, "0x1D" with 3 bits gives
                        // 29 = 11101, so the 32-char padded string reversed starts with 1,0,1, and
                        // reversing those three gives "101". A count above 32 overruns the array
                        // and fails.
                        char[] chas = Convert.ToString(tv, 2).PadLeft(32, '0').ToCharArray();
                        Array.Reverse(chas);
                        char[] mnh = new char[_ObjectState];
                        for (int i = 0; i < _ObjectState; i++)
                        {
                            mnh[i] = chas[i];
                        }
                        Array.Reverse(mnh);
                        m_ParameterState = new string(mnh);

                        if (m_RulesState.Equals("MessageType"))
                        {
                            Console.WriteLine("there");
                        }
                    }
                    else if (m_ExceptionState == FormatterStyle.STR)
                    {
                        // STR needs no conversion, only a check that its UTF-8 encoding fits in
                        // _ObjectState bytes.
                        byte[] arr = System.Text.Encoding.UTF8.GetBytes(_ComposerState);
                        if (arr.Length > _ObjectState)
                            throw new Exception("OBENSTR");
                    }
                    else if (m_ExceptionState == FormatterStyle.U24)
                    {
                        m_WorkerState = new UInt32[_ObjectState];

                        string[] items = ExcludeRule(_ComposerState);
                        for (int i = 0; i < items.Length; i++)
                        {
                            Int32 tmpi = Convert.ToInt32(items[i]);
                            // Reinterprets the Int32 bits as a UInt32, so -1 is stored as
                            // 0xFFFFFFFF; PushRule later restores the sign from bit 23.
                            m_WorkerState[i] = BitConverter.ToUInt32(BitConverter.GetBytes(tmpi), 0);
                        }
                        _ComposerState = PushRule();
                    }
                }
                catch (Exception ex)
                {
                    // The error goes to the shared HelperField reporter before the wrapped
                    // exception is thrown.
                    WeldaRex.Rules.HelperField.CalculateError().CompareError(ex);
                    throw new Exception("Fail to Deserialize: " + m_RulesState
                        + ", Type [" + _ComposerState + " " + m_ExceptionState.ToString() + " " + _ObjectState.ToString() + "], " + ex.Message);
                }
            }

            /// <summary>
            /// Splits list text on commas when any comma is present and on single spaces otherwise,
            /// so runs of spaces produce empty items.
            /// </summary>
            static string[] ExcludeRule(string i)
            {
                return i.IndexOf(',') != -1 ? i.Split(',') : i.Split(' ');
            }

            /// <summary>
            /// Returns the value as display text. STR returns its raw text and UB the decimal of
            /// its bits. U8, U16 and U32 re-read each list item through ComputeSerializer and
            /// rebuild the list with NewSerializer; other kinds return the PushRule text.
            /// </summary>
            public string ListRule()
            {
                if (m_ExceptionState == FormatterStyle.STR)
                    return _ComposerState;


                string s = PushRule();
                if (m_ExceptionState == FormatterStyle.U8
                    || m_ExceptionState == FormatterStyle.U16
                    || m_ExceptionState == FormatterStyle.U32)
                {
                    // This re-reads _ComposerState directly, so it expects the text to be set,
                    // which PushRule ensures when a typed array exists.
                    string[] items = ExcludeRule(_ComposerState);
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < items.Length; i++)
                    {
                        l1.Add(PrototypeObserverService.ComputeSerializer(items[i]).ToString());
                    }

                    return PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.UB)
                {
                    return PrototypeObserverService.ComputeSerializer(s).ToString();
                }
                return s;
            }

            /// <summary>
            /// Returns the cached text when it is present. Otherwise it builds the text from the
            /// typed array, reading exactly _ObjectState elements, and caches it. A missing array
            /// gives "" without caching.
            /// </summary>
            public string PushRule()
            {
                if (this._ComposerState != null)
                    return this._ComposerState;


                if (m_ExceptionState == FormatterStyle.S8)
                {
                    if (_RuleState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < this._ObjectState; i++)
                    {
                        l1.Add(_RuleState[i].ToString());
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.S16)
                {
                    if (_ComparatorState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < this._ObjectState; i++)
                    {
                        l1.Add(_ComparatorState[i].ToString());
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.S32)
                {
                    if (m_SingletonState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < this._ObjectState; i++)
                    {
                        l1.Add(m_SingletonState[i].ToString());
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.U8)
                {
                    if (_BroadcasterState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < this._ObjectState; i++)
                    {
                        // Unsigned elements are written as zero-padded lowercase hex, so the U8
                        // value 10 becomes "0x0a" and the U16 value 10 becomes "0x000a".
                        l1.Add("0x" + _BroadcasterState[i].ToString("x").PadLeft(2, '0'));
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.U16)
                {
                    if (_WatcherState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < this._ObjectState; i++)
                    {
                        l1.Add("0x" + _WatcherState[i].ToString("x").PadLeft(4, '0'));
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.U32)
                {
                    if (m_WorkerState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < this._ObjectState; i++)
                    {
                        l1.Add("0x" + m_WorkerState[i].ToString("x").PadLeft(8, '0'));
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }
                else if (m_ExceptionState == FormatterStyle.UB)
                {
                    // The UB result is the decimal value of the bit string, for example "101"
                    // gives "5", and it is not cached in _ComposerState.
                    if (this.m_ParameterState == null) return "";

                    return Convert.ToUInt32(this.m_ParameterState, 2).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.U24)
                {
                    if (m_WorkerState == null) return "";
                    List<string> l1 = new List<string>();
                    for (int i = 0; i < _ObjectState; i++)
                    {
                        byte[] data = BitConverter.GetBytes(m_WorkerState[i]);
                        // Rebuilds a signed 24-bit value by sign-extending byte 2. Taking the
                        // bytes in the order GetBytes returns them (little-endian on common
                        // machines), 0x00800000 gives (sbyte)0x80 << 16 = -8388608, and 0xFFFFFFFF
                        // gives -1.
                        Int32 tmpi = data[0] | (data[1] << 8) | (sbyte)data[2] << 16;
                        l1.Add(tmpi.ToString());
                    }
                    _ComposerState = PrototypeObserverService.NewSerializer(l1);
                }


                // Kinds with no branch, such as STR with null text, end here with "".
                if (this._ComposerState == null) return "";
                return this._ComposerState;
            }

            /// <summary>
            /// Returns the field's width in bits: the count itself for UB, and count times 8, 16 or
            /// 32 for the other kinds, with STR counting as bytes.
            /// </summary>
            public int InstantiateRule()
            {
                if (m_ExceptionState == FormatterStyle.UB) //UB
                    return this._ObjectState;
                else if (m_ExceptionState == FormatterStyle.S8)
                    return this._ObjectState * 8;
                else if (m_ExceptionState == FormatterStyle.S16)
                    return this._ObjectState * 16;
                else if (m_ExceptionState == FormatterStyle.S32)
                    return this._ObjectState * 32;
                else if (m_ExceptionState == FormatterStyle.U8)
                    return this._ObjectState * 8;
                else if (m_ExceptionState == FormatterStyle.U16)
                    return this._ObjectState * 16;
                else if (m_ExceptionState == FormatterStyle.U32)
                    return this._ObjectState * 32;
                else if (m_ExceptionState == FormatterStyle.STR)
                    return this._ObjectState * 8;

                // U24 has no branch above and reaches this throw, which ComputeProcess would raise
                // for a U24 field.
                throw new Exception("Unsolved type: " + m_ExceptionState.ToString());
            }

            /// <summary>
            /// Validates one text value for the current kind and returns it normalized as decimal
            /// text, or as the unchanged text for STR; bad input throws.
            /// </summary>
            public string TestRule(string res)
            {

                if (m_ExceptionState == FormatterStyle.STR)
                {
                    // STR is limited by encoded size, not character count, so multi-byte
                    // characters use up the limit faster.
                    byte[] arr = System.Text.Encoding.UTF8.GetBytes(res);
                    if (arr.Length > this._ObjectState)
                        throw new Exception("Fail to parse string: too large=" + arr.Length.ToString() + ", file=" + _ObjectState);
                    return res;
                }
                else if (m_ExceptionState == FormatterStyle.S8)
                {
                    return Convert.ToSByte(res).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.S16)
                {
                    return Convert.ToInt16(res).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.S32)
                {
                    return Convert.ToInt32(res).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.U16)
                {
                    return PrototypeObserverService.FindSerializer(res).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.U32)
                {
                    return PrototypeObserverService.ComputeSerializer(res).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.UB)
                {
                    UInt32 testValue = PrototypeObserverService.ComputeSerializer(res);
                    string bb = Convert.ToString(testValue, 2);
                    // Rejects values that need more bits than the field has. For example, with 3
                    // bits, "8" is binary 1000 with 4 digits and throws, while "7" (111) passes.
                    if (bb.Length > this._ObjectState)
                    {
                        throw new Exception("Fail to set Flag, the values is too large: max=" + (Math.Pow(2, this._ObjectState) - 1).ToString() + ", actually=" + res);
                    }
                    return testValue.ToString();
                }
                else if (m_ExceptionState == FormatterStyle.U8)
                {
                    return PrototypeObserverService.RegisterSerializer(res).ToString();
                }
                else if (m_ExceptionState == FormatterStyle.U24)
                {
                    return Convert.ToInt32(res).ToString();
                }

                throw new Exception("Unsolved type: " + m_ExceptionState.ToString());
            }


            #endregion

        }

        /// <summary>
        /// A group of consecutive specs that is encoded as one byte-aligned block: either a single
        /// non-UB spec, or a run of UB specs totalling at most 32 bits.
        /// </summary>
        public class PropertyState
        {
            /// <summary>
            /// The specs in this block, in wire order.
            /// </summary>
            public List<InfoState> _PolicyState;

            #region inter

            /// <summary>
            /// Becomes true once a UB spec has been added, and never resets.
            /// </summary>
            bool m_AttributeState;
            /// <summary>
            /// Decides whether ident must start a new block. It returns true when the block holds a
            /// non-UB spec, when a UB block meets a non-UB spec, or when adding ident pushes the
            /// bit total past 32. For example, 30 bits plus a 3-bit flag gives 33, which needs a
            /// new block.
            /// </summary>
            internal bool FlushRule(InfoState ident)
            {
                if (this._PolicyState.Count > 0 && this._PolicyState[0].m_ExceptionState != FormatterStyle.UB)
                    return true;

                if (m_AttributeState && ident.m_ExceptionState != FormatterStyle.UB)
                    return true;

                int tv = StartRule() + ident.InstantiateRule();
                return tv > 32;
            }

            /// <summary>
            /// Adds the spec at the end and marks the block as a flag block when the spec is UB.
            /// </summary>
            internal void ReadRule(InfoState spec)
            {
                if (spec.m_ExceptionState == FormatterStyle.UB)
                    m_AttributeState = true;

                this._PolicyState.Add(spec);
            }

            public bool CalculateRule()
            {
                return m_AttributeState;
            }

            /// <summary>
            /// Sum of InstantiateRule over the block, before padding.
            /// </summary>
            public int StartRule()
            {
                int tv = 0;
                foreach (InfoState spec in this._PolicyState)
                {
                    tv += spec.InstantiateRule();
                }
                return tv;
            }

            /// <summary>
            /// Rounds the bit total up to a multiple of 8. For example, 13 bits becomes 13 + (8 -
            /// 5) = 16, and 16 stays 16.
            /// </summary>
            public int EnableRule()
            {
                int tv = StartRule();
                if (tv % 8 == 0)
                    return tv;
                tv += (8 - tv % 8);

                return tv;
            }

            /**
             * 获取Value的字节表达, 用于发送
             */
            internal byte[] InterruptRule()
            {
                // Non-UB blocks hold a single spec, so only the first spec decides the encoding;
                // every typed branch reads the value stored for that kind.
                InfoState spec = _PolicyState[0];
                if (spec.m_ExceptionState == FormatterStyle.STR)
                {
                    byte[] tryGetBytes = System.Text.Encoding.UTF8.GetBytes(spec._ComposerState);
                    List<byte> tempBytes = new List<byte>();
                    tempBytes.AddRange(tryGetBytes);
                    // Text shorter than _ObjectState bytes is padded with zero bytes up to the
                    // field size.
                    for (int i = 0; i < spec._ObjectState - tryGetBytes.Length; i++)
                    {
                        tempBytes.Add((byte)0);
                    }
                    return tempBytes.ToArray();
                }
                else if (spec.m_ExceptionState == FormatterStyle.S8)
                {
                    byte[] res = new byte[spec._ObjectState];
                    for (int i = 0; i < spec._ObjectState; i++)
                    {
                        res[i] = (byte)spec._RuleState[i];
                    }
                    return res;
                }
                else if (spec.m_ExceptionState == FormatterStyle.U8)
                {
                    byte[] res = new byte[spec._ObjectState];
                    for (int i = 0; i < spec._ObjectState; i++)
                    {
                        res[i] = spec._BroadcasterState[i];
                    }
                    return res;
                }
                else if (spec.m_ExceptionState == FormatterStyle.S16)
                {
                    List<byte> tryGetBytes = new List<byte>();
                    foreach (Int16 i in spec._ComparatorState)
                    {
                        // BitConverter writes each element in the machine's byte order, and
                        // CheckRule reads it back with the same converter.
                        tryGetBytes.AddRange(BitConverter.GetBytes(i));
                    }
                    return tryGetBytes.ToArray();
                }
                else if (spec.m_ExceptionState == FormatterStyle.S32)
                {
                    List<byte> tryGetBytes = new List<byte>();
                    foreach (Int32 i in spec.m_SingletonState)
                    {
                        tryGetBytes.AddRange(BitConverter.GetBytes(i));
                    }
                    return tryGetBytes.ToArray();
                }
                else if (spec.m_ExceptionState == FormatterStyle.U16)
                {
                    List<byte> tryGetBytes = new List<byte>();
                    foreach (UInt16 i in spec._WatcherState)
                    {
                        tryGetBytes.AddRange(BitConverter.GetBytes(i));
                    }
                    return tryGetBytes.ToArray();
                }
                else if (spec.m_ExceptionState == FormatterStyle.U32)
                {
                    List<byte> tryGetBytes = new List<byte>();
                    foreach (UInt32 i in spec.m_WorkerState)
                    {
                        tryGetBytes.AddRange(BitConverter.GetBytes(i));
                    }
                    return tryGetBytes.ToArray();
                }
                else
                {
                    // Packs the UB specs so that the first field sits in the lowest bits of the
                    // first byte. For example, A="101" (3 bits) and B="01" (2 bits) reverse to
                    // "101" and "10", join to "10110", pad to "10110000", and reverse back to
                    // 00001101 = 0x0D, where A=5 and B<<3=8.
                    int numL = 0;
                    StringBuilder numSb = new StringBuilder();
                    foreach (InfoState info in _PolicyState)
                    {
                        if (info.m_ExceptionState != FormatterStyle.UB)
                            throw new Exception("DataType Error, Unsolved: " + info.ToString());

                        string ttt = info.m_ParameterState;
                        char[] chas = ttt.ToCharArray();
                        Array.Reverse(chas);
                        ttt = new string(chas);
                        numSb.Append(ttt);
                        numL += info._ObjectState;
                    }
                    // Each bit string must be exactly as long as its declared bit count, otherwise
                    // the packing would shift later fields.
                    if (numSb.Length != numL)
                    {
                        throw new Exception("Error in Interrupt Flag DataType: " + _PolicyState[0].m_RulesState
                            + ", " + numL.ToString() + "], " + numSb.ToString());
                    }

                    int fill = numL % 8;
                    if (fill > 0)
                    {
                        fill = 8 - fill;
                        numL += fill;

                        for (int i = 0; i < fill; i++)
                        {
                            numSb.Append('0');
                        }
                    }

                    // numL is now a multiple of 8, so the string splits into whole bytes.
                    byte[] res = new byte[numL / 8];
                    string resStr = numSb.ToString();
                    for (int resI = 0; resI < res.Length; resI++)
                    {
                        string y = resStr.Substring(resI * 8, 8);
                        char[] chas = y.ToCharArray();
                        Array.Reverse(chas);
                        y = new string(chas);
                        res[resI] = Convert.ToByte(y, 2);
                    }
                    return res;
                }
            }

            /**
             * 根据byte数组获取的值, 为每个Field赋值
             * @param res
             */
            internal void CheckRule(byte[] res)
            {
                // Decodes one block's bytes into its spec or specs, the reverse of InterruptRule.
                // res must hold at least the bytes the kind needs, or indexing fails.
                InfoState spec = _PolicyState[0];
                if (spec.m_ExceptionState == FormatterStyle.STR)
                {
                    List<byte> tbs = new List<byte>();
                    foreach (byte tb in res)
                    {
                        // Text ends at the first zero byte, which drops the padding added by
                        // InterruptRule.
                        if (tb == 0)
                        {
                            break;
                        }
                        tbs.Add(tb);
                    }
                    res = tbs.ToArray();

                    spec._ComposerState = System.Text.Encoding.UTF8.GetString(res);
                }
                else if (spec.m_ExceptionState == FormatterStyle.S8)
                {
                    spec._RuleState = new SByte[spec._ObjectState];
                    for (int i = 0; i < spec._ObjectState; i++)
                    {
                        spec._RuleState[i] = (sbyte)res[i];
                    }
                }
                else if (spec.m_ExceptionState == FormatterStyle.S16)
                {
                    spec._ComparatorState = new Int16[spec._ObjectState];
                    // resI advances by the element size in bytes while i counts elements.
                    for (int i = 0, resI = 0; i < spec._ObjectState; i++, resI += 2)
                    {
                        spec._ComparatorState[i] = BitConverter.ToInt16(res, resI);
                    }
                }
                else if (spec.m_ExceptionState == FormatterStyle.S32)
                {

                    spec.m_SingletonState = new Int32[spec._ObjectState];
                    for (int i = 0, resI = 0; i < spec._ObjectState; i++, resI += 4)
                    {
                        spec.m_SingletonState[i] = BitConverter.ToInt32(res, resI);
                    }
                }
                else if (spec.m_ExceptionState == FormatterStyle.U8)
                {
                    spec._BroadcasterState = new byte[spec._ObjectState];
                    for (int i = 0; i < spec._ObjectState; i++)
                    {
                        spec._BroadcasterState[i] = res[i];
                    }
                }
                else if (spec.m_ExceptionState == FormatterStyle.U16)
                {
                    spec._WatcherState = new UInt16[spec._ObjectState];
                    for (int i = 0, resI = 0; i < spec._ObjectState; i++, resI += 2)
                    {
                        spec._WatcherState[i] = BitConverter.ToUInt16(res, resI);
                    }
                }
                else if (spec.m_ExceptionState == FormatterStyle.U32)
                {
                    spec.m_WorkerState = new UInt32[spec._ObjectState];
                    for (int i = 0, resI = 0; i < spec._ObjectState; i++, resI += 4)
                    {
                        spec.m_WorkerState[i] = BitConverter.ToUInt32(res, resI);
                    }
                }
                else
                {
                    // Expands each byte to its bits, least significant first, and then hands
                    // consecutive runs of bits to each UB spec in order. For example, 0x0D expands
                    // to "10110000", so A takes "101" and B takes "10", which reverses to "01".
                    StringBuilder numS = new StringBuilder();
                    foreach (byte aa in res)
                    {
                        string bb = Convert.ToString(aa, 2).PadLeft(8, '0');
                        char[] chas = bb.ToCharArray();
                        Array.Reverse(chas);
                        numS.Append(new string(chas));
                    }
                    foreach (InfoState info in _PolicyState)
                    {
                        if (info.m_ExceptionState != FormatterStyle.UB)
                            throw new Exception("DataType Error, Unsolved: " + info.ToString());
                        // Each field's bits are removed from the front so the next field starts
                        // where this one ended.
                        string tvv = numS.ToString().Substring(0, info._ObjectState);
                        numS = numS.Remove(0, info._ObjectState);
                        char[] chas = tvv.ToCharArray();
                        Array.Reverse(chas);
                        tvv = new string(chas);
                        info.m_ParameterState = tvv;
                    }
                }
            }
            #endregion
            /// <summary>
            /// Starts an empty block that is not yet marked as a flag block.
            /// </summary>
            public PropertyState()
            {
                _PolicyState = new List<InfoState>();
                m_AttributeState = false;
            }


        }

        #endregion


        /// <summary>
        /// Message type byte, shown in the exceptions and logs of ValidateProcess and FindProcess.
        /// </summary>
        public byte _FilterSerializer;
        public string m_GetterSerializer;
        /// <summary>
        /// Field specs in wire order; their order alone fixes the byte layout.
        /// </summary>
        public List<InfoState> m_StrategySerializer;
        /// <summary>
        /// Shared switch for the diagnostic logging in ComputeProcess and FindProcess.
        /// </summary>
        public static bool callbackSerializer = false;
        /// <summary>
        /// Set to true by FindProcess and to false by the constructor and OrderProcess.
        /// </summary>
        public bool m_MockSerializer = false;

        /// <summary>
        /// Copies the layout into a new instance with a new list of spec copies; each copy still
        /// shares typed arrays with its source spec.
        /// </summary>
        public SpecificationSerializer CalcProcess()
        {
            SpecificationSerializer res = new SpecificationSerializer();
            res._FilterSerializer = this._FilterSerializer;
            res.m_GetterSerializer = this.m_GetterSerializer;
            res.m_MockSerializer = this.m_MockSerializer;

            foreach (InfoState info in this.m_StrategySerializer)
            {
                res.m_StrategySerializer.Add(info.RateRule());
            }

            return res;
        }

        /// <summary>
        /// Clears every spec's value and the FindProcess flag so the layout can be filled again.
        /// </summary>
        public void OrderProcess()
        {
            m_MockSerializer = false;
            foreach (InfoState info in this.m_StrategySerializer)
            {
                info.ResetRule();
            }
        }


        #region computer

        /// <summary>
        /// Returns the packet size in bytes. Every block is padded to whole bytes, so the bit total
        /// divides by 8 exactly.
        /// </summary>
        public int RestartProcess()
        {
            int tblen = 0;
            ComputeProcess(out tblen);
            return tblen / 8;
        }

        /// <summary>
        /// Encodes every block in order into one packet. Each spec must already hold its typed
        /// value, filled by QueryRule or FindProcess, and STR needs its text.
        /// </summary>
        public byte[] ValidateProcess()
        {
            int tblen = 0;
            List<PropertyState> ps = ComputeProcess(out tblen);
            List<byte> rx = new List<byte>();
            foreach (PropertyState p in ps)
            {
                rx.AddRange(p.InterruptRule());
            }

            // Fails when the encoded byte count disagrees with the padded layout size, for example
            // when a STR text is longer than its field or a typed array is longer than its count.
            if (rx.Count * 8 != tblen)
            {
                throw new Exception("Fail to gen Packet: " + _FilterSerializer.ToString() + ", bit=" + tblen.ToString() + ", byte=" + (rx.Count*8).ToString());
            }
            return rx.ToArray();
        }

        #endregion
        /// <summary>
        /// Returns the first spec whose name matches exactly, case included, or null when none
        /// matches.
        /// </summary>
        public InfoState ConnectProcess(string param)
        {
            foreach (InfoState info in m_StrategySerializer)
            {
                if (info.m_RulesState.Equals(param))
                    return info;
            }
            return null;
        }


        /// <summary>
        /// Builds the blocks and returns the total padded bit count through instance. For example,
        /// a 13-bit flag run followed by one U16 field gives blocks of 16 and 16 bits, so instance
        /// is 32.
        /// </summary>
        public List<PropertyState> ComputeProcess(out int instance)
        {
            WeldaRex.Rules.HelperField PrintImmediate = WeldaRex.Rules.HelperField.CalculateError();

            List<PropertyState> PropStates = new List<PropertyState>();
            PropertyState newstate = new PropertyState();
            foreach (InfoState spec in this.m_StrategySerializer)
            {

                // A block with zero bits is never closed, so a spec whose bit count is zero shares
                // the next spec's block.
                if (newstate.FlushRule(spec) && newstate.StartRule() > 0)
                {
                    PropStates.Add(newstate);
                    newstate = new PropertyState();
                }
                newstate.ReadRule(spec);
            }

            // The last open block is added only when it has any bits.
            if (newstate.StartRule() > 0)
            {
                PropStates.Add(newstate);
            }

            instance = 0;
            for (int i = 0; i < PropStates.Count; i++)
            {
                PropertyState state = PropStates[i];

                if (callbackSerializer)
                {
                    PrintImmediate.log("ComputeProcess " + i + ": " + state.StartRule() + ", enable " + state.EnableRule());
                    foreach (InfoState info in state._PolicyState)
                    {
                        PrintImmediate.log("Definition " + info.m_RulesState + "," + info._ObjectState + "," + info.m_ExceptionState.ToString());
                    }
                }

                // Padded sizes are summed, so every block starts on a byte boundary.
                instance += state.EnableRule();
            }

            return PropStates;
        }

        /// <summary>
        /// Decodes a received packet into the spec values. It sets the parse flag first and
        /// requires the packet to be exactly as long as the layout.
        /// </summary>
        public void FindProcess(byte[] info)
        {
            m_MockSerializer = true;
            WeldaRex.Rules.HelperField PrintImmediate = WeldaRex.Rules.HelperField.CalculateError();
            if (callbackSerializer)
            {
                PrintImmediate.log("");
                PrintImmediate.log("ParseProcess type=" + _FilterSerializer);
            }
            int tblen = 0;
            List<PropertyState> Rs = ComputeProcess(out tblen);
            if (callbackSerializer)
            {
                PrintImmediate.log("ParseProcess len=" + tblen);
                PrintImmediate.log("ParseProcess length=" + info.Length * 8);
            }
            if (tblen != info.Length * 8)
            {
                throw new Exception("ParseProcess type=" + _FilterSerializer.ToString() + ", bit=" + tblen.ToString() + ", byte length=" + (info.Length * 8).ToString());
            }

            //扫描它们, 并代入数据值
            MemoryStream ms = new MemoryStream(info);
            using (BinaryReader descr = new BinaryReader(ms))
            {
                foreach (PropertyState ws in Rs)
                {
                    // Reads each block's padded byte count in layout order, so the stream position
                    // matches the encoding of ValidateProcess.
                    int resn = ws.EnableRule() / 8;
                    byte[] res = descr.ReadBytes(resn);

                    try
                    {
                        ws.CheckRule(res);
                    }
                    catch (Exception ex)
                    {
                        // A block that fails to decode is reported and skipped, and parsing goes
                        // on with the next block.
                        PrintImmediate.CompareError(ex);
                    }
                }

                if (callbackSerializer)
                {
                    // After the length check above, the reads consume the whole stream, so this
                    // log line reports full consumption.
                    if (descr.BaseStream.Position == descr.BaseStream.Length)
                    {
                        PrintImmediate.log("Well Done for reading.");
                    }
                    else
                    {
                        PrintImmediate.log("Fail to Read, but go forward.");
                    }
                }
            }
        }

        /// <summary>
        /// Starts with no specs and the parse flag cleared.
        /// </summary>
        public SpecificationSerializer()
        {
            this.m_StrategySerializer = new List<InfoState>();
            this.m_MockSerializer = false;
        }
    }
}
