/*
 * Holds a DSP parameter image made of up to sixteen EQ sub-tables laid out per chip type, and
 * converts it between raw bytes, per-coefficient text values and named parameter lists. The chip
 * type decides which of the sixteen Sub_EQ_Table slots exist. The byte-array constructor then
 * reads an offset/size directory and hands each slice to the sub-table in that slot. Lookups and
 * edits by EQ name scan the slots in order and stop at the first table that owns the name. Imports
 * go through putValue2EQTemp into a shared staging dictionary, and moveTemp2EQData then copies
 * complete coefficient sets into the tables and clears it; toImageData rebuilds the directory and
 * table bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.audio_tuning;
using WeldaRex.eq_tuning.filter;

namespace WeldaRex.enum_struct {
    /// <summary>
    /// Each name array is paired by index with a sample-rate array of the same length, and the
    /// static arrays are shared by every instance.
    /// </summary>
    public class DSP_Param_EQ {

        /// <summary>
        /// Prepended in toDpwList to form parameter names such as OffsetEQ_EqRock_L0.
        /// </summary>
        private const string OffsetEQ_Prefix = "OffsetEQ_";

        /// <summary>
        /// Single pseudo-name that marks a sub-table as the raw DSP table; is_DSP_Table matches on
        /// it, and that table's bytes are kept unparsed.
        /// </summary>
        public static string[] DSP_Table = { "DSP_TABLE" };

        /// <summary>
        /// Forty entries: seven groups of four rates, then twelve entries alternating between 44100
        /// and 48000, matching SampleRates_A2DP position by position. The trailing digit of each
        /// name is replaced by a coefficient index when keys are built.
        /// </summary>
        public static string[] EQ_Names_A2DP = {
        "EqRock_L0", "Eq48KRock_L0", "Eq88KRock_L0", "Eq96KRock_L0",
        "EqPop_L0", "Eq48KPop_L0", "Eq88KPop_L0", "Eq96KPop_L0",
        "EqClassic_L0", "Eq48KClassic_L0", "Eq88KClassic_L0", "Eq96KClassic_L0",
        "EqDance_L0", "Eq48KDance_L0", "Eq88KDance_L0", "Eq96KDance_L0",
        "EqJazz_L0", "Eq48KJazz_L0", "Eq88KJazz_L0", "Eq96KJazz_L0",
        "EqRnB_L0", "Eq48KRnB_L0", "Eq88KRnB_L0", "Eq96KRnB_L0",
        "EqUserDef_L0", "Eq48KUserDef_L0", "Eq88KUserDef_L0", "Eq96KUserDef_L0",
        "EqAudioEx0_L0", "Eq48KAudioEx0_L0", "EqAudioEx1_L0", "Eq48KAudioEx1_L0",
        "EqAudioEx2_L0", "Eq48KAudioEx2_L0", "EqAudioEx3_L0", "Eq48KAudioEx3_L0",
        "EqAudioEx4_L0", "Eq48KAudioEx4_L0", "EqAudioEx5_L0", "Eq48KAudioEx5_L0"
        };

        public static string[] EQ_Names_SR = {
        "EqSr1_L0", "EqSr1_1_L0", "EqSr1_2_L0", "EqSr1_3_L0",
        "EqSr2_L0", "EqSr2_1_L0", "EqSr2_2_L0", "EqSr2_3_L0"
        };

        /// <summary>
        /// Its first name is not ANC_L0, so is_ANC does not treat this PRU281 table as the FF/FB
        /// table.
        /// </summary>
        public static string[] EQ_Names_ANC_FBC = {
        "ANCEq44K_L0", "ANCEq48K_L0", "ANCEq88K_L0", "ANCEq96K_L0"
        };

        /// <summary>
        /// PRU327 variant with sixteen entries, four per rate, paired with SampleRates_ANC_FBC_327.
        /// </summary>
        public static string[] EQ_Names_ANC_FBC_327 = {
            "ANCEq44K_L0", "ANCEq48K_L0", "ANCEq88K_L0", "ANCEq96K_L0",
            "ANCEq44K_1_L0", "ANCEq48K_1_L0", "ANCEq88K_1_L0", "ANCEq96K_1_L0",
            "ANCEq44K_2_L0", "ANCEq48K_2_L0", "ANCEq88K_2_L0", "ANCEq96K_2_L0",
            "ANCEq44K_3_L0", "ANCEq48K_3_L0", "ANCEq88K_3_L0", "ANCEq96K_3_L0"
        };

        public static string[] EQ_Names_PRE_EQ = {
            "EqAudioPre44K_L0",
            "EqAudioPre48K_L0"
        };

        public static string[] EQ_Names_PRE_EQ_327 = {
            "EqAudioPre44K_L0",
            "EqAudioPre48K_L0",
            "EqAudioPre88K_L0",
            "EqAudioPre96K_L0"
        };

        /// <summary>
        /// FF names for the PRU327 ANC table. Each index pairs with EQ_Names_ANC_FB at the same
        /// position in getFBKey, and the length of four also sets how many sets read parses and how
        /// many entries one extra block counts for.
        /// </summary>
        public static string[] EQ_Names_ANC_FF = {
        "ANC_L0",
        "ANC_1_L0",
        "ANC_2_L0",
        "ANC_3_L0",
        };

        /// <summary>
        /// FB counterparts, reached only through getFBKey.
        /// </summary>
        private static string[] EQ_Names_ANC_FB = {
        "ANC_R0",
        "ANC_1_R0",
        "ANC_2_R0",
        "ANC_3_R0",
        };

        public static double[] SampleRates_A2DP = {
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000,
        44100, 48000, 44100, 48000,
        44100, 48000, 44100, 48000,
        44100, 48000, 44100, 48000,
        };

        public static double[] SampleRates_SR = {
        44100, 48000, 88200, 96000,
        44100, 48000, 88200, 96000
        };

        public static double[] SampleRates_ANC_FBC = {
        44100, 48000, 88200, 96000
        };

        public static double[] SampleRates_ANC_FBC_327 = {
            44100, 48000, 88200, 96000,
            44100, 48000, 88200, 96000,
            44100, 48000, 88200, 96000,
            44100, 48000, 88200, 96000,
        };

        public static double[] SampleRates_PRE_EQ = {
            44100, 48000
        };

        public static double[] SampleRates_PRE_EQ_327 = {
            44100, 48000, 88200, 96000
        };

        /// <summary>
        /// All four ANC entries share one rate, which get_Sample_Rate returns as is.
        /// </summary>
        public static double[] SampleRates_ANC = {
        203125,
        203125,
        203125,
        203125,
        };

        private static List<string> _listEQ_Names = new List<string>();
        /// <summary>
        /// Built on the first call and cached in a static list, then returned as that same instance
        /// each time, so a caller that edits the result changes what later callers get. It holds
        /// only the A2DP, SR and PRU281 ANC_FBC names.
        /// </summary>
        public static List<string> get_EQ_Names() {
            if (_listEQ_Names.Count > 0)
                return _listEQ_Names;
            _listEQ_Names.AddRange(EQ_Names_A2DP);
            _listEQ_Names.AddRange(EQ_Names_SR);
            _listEQ_Names.AddRange(EQ_Names_ANC_FBC);
            return _listEQ_Names;
        }

        /// <summary>
        /// Maps an FF name to the FB name at the same index; for example, ANC_2_L0 gives ANC_2_R0.
        /// Null input, or a name outside EQ_Names_ANC_FF, gives null, which moveTemp2EQData_4byte
        /// uses to choose the plain layout over the combined FF+FB one.
        /// </summary>
        public static string getFBKey(string ff_key) {
            if (ff_key == null)
                return null;
            for (int i = 0; i < DSP_Param_EQ.EQ_Names_ANC_FF.Length; i++) {
                if (DSP_Param_EQ.EQ_Names_ANC_FF[i].Equals(ff_key)) {
                    return EQ_Names_ANC_FB[i];
                }
            }
            return null;
        }

        LogBinMsg _log = LogBinMsg.getLog();
        /// <summary>
        /// Extra raw blocks that follow the four coefficient sets of the PRU327 ANC table.
        /// Sub_EQ_Table.read fills them and Sub_EQ_Table.toImageData appends them, so the parent
        /// holds them rather than the sub-table.
        /// </summary>
        internal List<byte[]> _list_PAC = new List<byte[]>();

        // new in PRU327
        ushort _version_327 = 1;
        /// <summary>
        /// Together with _version_327, written as the first four bytes of a PRU327 image ahead of
        /// the directory; the byte-array constructor reads them back and rejects any version other
        /// than 1.
        /// </summary>
        ushort _reserved_327 = 0;

        internal ICType _type = ICType.PRU281;
        /// <summary>
        /// Staging area filled by putValue2EQTemp and consumed, then cleared, by moveTemp2EQData;
        /// keys are full coefficient names such as EqRock_L12.
        /// </summary>
        internal Dictionary<string, uint> _dicTemp = new Dictionary<string, uint>();

        /// <summary>
        /// The image header always holds 16 offset/size pairs, 128 bytes, whether or not a slot is
        /// used.
        /// </summary>
        private const int SUB_TABLE_COUNT = 16;
        private Sub_EQ_Table[] _sub_EQ_Table;
        /// <summary>
        /// Builds an empty layout for the chip; every EQ_Data entry starts null, and toImageData
        /// writes null entries as zeros until they are filled.
        /// </summary>
        public DSP_Param_EQ(ICType type) {
            this._type = type;
            initTable();
        }

        /// <summary>
        /// Slot numbers are part of the format, because directory entry i describes slot i;
        /// reordering these lines changes where each table is read from. PRU327 uses six slots with
        /// the raw DSP table in slot 0, PRU281 uses four, and any other chip type throws.
        /// </summary>
        private void initTable() {
            _sub_EQ_Table = new Sub_EQ_Table[SUB_TABLE_COUNT];
            if (_type == ICType.PRU327) {
                // 162 bytes is 54 three-byte coefficients. 176 and 292 are not multiples of 54, so
                // those tables use 4-byte words: 176 / 4 = 44 and 292 / 4 = 73.
                _sub_EQ_Table[0] = new Sub_EQ_Table(this, DSP_Table, new double[] { 0 }, 162);
                _sub_EQ_Table[1] = new Sub_EQ_Table(this, EQ_Names_A2DP, SampleRates_A2DP, 162);
                _sub_EQ_Table[2] = new Sub_EQ_Table(this, EQ_Names_SR, SampleRates_SR, 162);
                _sub_EQ_Table[3] = new Sub_EQ_Table(this, EQ_Names_ANC_FBC_327, SampleRates_ANC_FBC_327, 176);
                _sub_EQ_Table[4] = new Sub_EQ_Table(this, EQ_Names_PRE_EQ_327, SampleRates_PRE_EQ_327, 162);
                _sub_EQ_Table[5] = new Sub_EQ_Table(this, EQ_Names_ANC_FF, SampleRates_ANC, 292);
            }
            else if (_type == ICType.PRU281) {
                // No size argument, so the default of 162 applies and every PRU281 table uses
                // 3-byte coefficients.
                _sub_EQ_Table[0] = new Sub_EQ_Table(this, EQ_Names_A2DP, SampleRates_A2DP);
                _sub_EQ_Table[1] = new Sub_EQ_Table(this, EQ_Names_SR, SampleRates_SR);
                _sub_EQ_Table[2] = new Sub_EQ_Table(this, EQ_Names_ANC_FBC, SampleRates_ANC_FBC);
                _sub_EQ_Table[3] = new Sub_EQ_Table(this, EQ_Names_PRE_EQ, SampleRates_PRE_EQ);
            }
            else {
                throw new Exception("not_support=" + this._type.ToString());
            }
        }

        public bool HasPreEQ {
            // True when slot 3 is non-null; the reading constructor nulls slots whose directory
            // entry is all MaxValue, so after a read this reflects what the image contained.
            get { return (_sub_EQ_Table != null && _sub_EQ_Table.Length >= 3 && _sub_EQ_Table[3] != null); }
        }

        /// <summary>
        /// Reads an image laid out as toImageData writes it: on PRU327 a 2-byte version and a
        /// 2-byte reserved field, then 16 little-endian (offset, size) pairs, then table bodies at
        /// absolute offsets from the start of buf. A buffer shorter than the header makes
        /// BinaryReader throw.
        /// </summary>
        public DSP_Param_EQ(ICType type, byte[] buf) {
            this._type = type;
            initTable();
            // read dsp param Info 
            using (MemoryStream ms = new MemoryStream(buf)) {
                BinaryReader br = new BinaryReader(ms);
                if (this._type == ICType.PRU327) {
                    _version_327 = br.ReadUInt16();
                    _reserved_327 = br.ReadUInt16();
                    if (_version_327 != 1) {
                        throw new Exception("dsp_param_eq_version_error");
                    }
                    Console.WriteLine($"_version_327={_version_327},_reserved_327=0x{_reserved_327:X}");
                }
                // All 16 directory entries are read even where the layout has no table, so the
                // stream stays aligned with the fixed-size header.
                for (int i = 0; i < SUB_TABLE_COUNT; i++) {
                    uint offset = br.ReadUInt32();
                    uint size = br.ReadUInt32();
                    if (_sub_EQ_Table[i] != null) {
                        _sub_EQ_Table[i]._offset = offset;
                        _sub_EQ_Table[i]._size = size;
                    }
                }
                for (int i = 0; i < SUB_TABLE_COUNT; i++) {
                    if (_sub_EQ_Table[i] == null)
                        continue;
                    // Both fields at MaxValue is how toImageData marks an absent table, so the
                    // slot is dropped and later scans, merges and writes skip it.
                    if (_sub_EQ_Table[i]._offset == uint.MaxValue && _sub_EQ_Table[i]._size == uint.MaxValue) {
                        _sub_EQ_Table[i] = null;
                        continue;
                    }
                    // With only one field at MaxValue the slot keeps its layout but stays
                    // unparsed, its EQ_Data entries still null.
                    if (_sub_EQ_Table[i]._offset == uint.MaxValue || _sub_EQ_Table[i]._size == uint.MaxValue) {
                        continue;
                    }
                    // Seeks to the absolute offset; ReadBytes returns fewer than size bytes if the
                    // buffer ends early.
                    br.BaseStream.Position = _sub_EQ_Table[i]._offset;
                    byte[] raw = br.ReadBytes((int)_sub_EQ_Table[i]._size);
                    _sub_EQ_Table[i].read(raw);
                    var s = _sub_EQ_Table[i];
                    Console.WriteLine($"[offset_table_{i}]{s.ToString()}");
                }
                Console.WriteLine($"p/l={br.BaseStream.Position}/{br.BaseStream.Length}");
            }
        }

        // DSP_Param
        public Sub_EQ_Table get_A2DP_Sub_EQ_Table() {
            // On PRU327 every table sits one slot higher because slot 0 holds the raw DSP table.
            if (_type == ICType.PRU327)
                return _sub_EQ_Table[1];
            return _sub_EQ_Table[0];
        }

        /// <summary>
        /// Returns the raw bytes last stored by set_DSP_Table or by the reading constructor, or an
        /// empty array if there are none; only PRU327 has this slot.
        /// </summary>
        public byte[] get_DSP_Table() {
            if (_type != ICType.PRU327) {
                throw new Exception("not_support");
            }
            return this._sub_EQ_Table[0].toImageData().ToArray();
        }

        /// <summary>
        /// The buffer is stored verbatim; read returns before parsing because this slot's table is
        /// the DSP table.
        /// </summary>
        public void set_DSP_Table(byte[] buf) {
            if (_type != ICType.PRU327) {
                throw new Exception("not_support");
            }
            this._sub_EQ_Table[0].read(buf);
        }

        /// <summary>
        /// Flattens every present table, in slot order, into one-element lists of parameters.
        /// </summary>
        public List<List<AudioParams.DSP_param_witdh>> toDpwList() {
            List<List<AudioParams.DSP_param_witdh>> list = new List<List<AudioParams.DSP_param_witdh>>();
            foreach (Sub_EQ_Table table in _sub_EQ_Table) {
                if (table == null)
                    continue;
                list.AddRange(table.toDpwList());
            }
            return list;
        }

        /// <summary>
        /// Nulls and values containing a comma are skipped silently, and a repeated name overwrites
        /// the earlier value. Parse errors are rethrown with the offending name=value appended.
        /// </summary>
        public void putValue2EQTemp(string name, string val) {
            if (val == null || val.IndexOf(",") != -1)
                return;
            try {
                this._dicTemp[name] = Utils.toUInt32(val);
            }
            catch (Exception ex) {
                throw new Exception(ex.Message + Environment.NewLine + name + "=" + val);
            }
        }

        /// <summary>
        /// Each table takes only the sets whose keys were all staged, and the return value is the
        /// total count of changed coefficients. The staging dictionary is cleared afterwards even
        /// if nothing was taken, so values must be staged again before another call.
        /// </summary>
        public int moveTemp2EQData() {
            int diff = 0;
            foreach (Sub_EQ_Table table in _sub_EQ_Table) {
                if (table == null)
                    continue;
                diff += table.moveTemp2EQData(_dicTemp);
            }
            _dicTemp.Clear();
            return diff;
        }

        /// <summary>
        /// Counts positions that differ over the shorter array, so extra trailing items are not
        /// counted. When only one side is null, that other side's length is returned; null against
        /// a 54-item array gives 54.
        /// </summary>
        static int countDiff(string[] a, string[] b) {
            int diff = 0;
            if (a == null && b == null)
                return 0;
            if (a == null && b != null)
                return b.Length;
            if (a != null && b == null)
                return a.Length;
            for (int i = 0; i < a.Length && i < b.Length; i++) {
                diff += (a[i].Equals(b[i])) ? 0 : 1;
            }
            return diff;
        }

        /// <summary>
        /// Pairs slots by index, so both objects need the same chip layout for tables to line up.
        /// Slots that are null here are skipped, and the result is the summed coefficient
        /// differences.
        /// </summary>
        public int merge(DSP_Param_EQ dpe) {
            int diff = 0;
            for (int j = 0; j < _sub_EQ_Table.Length && j < dpe._sub_EQ_Table.Length; j++) {
                if (_sub_EQ_Table[j] == null)
                    continue;
                diff += _sub_EQ_Table[j].merge(dpe._sub_EQ_Table[j]);
            }
            return diff;
        }

        /// <summary>
        /// The first table in slot order that owns the name wins, and NaN from a table means the
        /// name is not there. An unknown name throws instead of returning NaN.
        /// </summary>
        public double get_Sample_Rate(string eq_start_name) {
            foreach (Sub_EQ_Table table in _sub_EQ_Table) {
                if (table == null)
                    continue;
                double rate = table.get_Sample_Rate(eq_start_name);
                if (!Double.IsNaN(rate))
                    return rate;
            }
            // not found!
            throw new Exception("SampleRate not found : " + eq_start_name);
        }

        /// <summary>
        /// Same slot-order scan as get_Sample_Rate, but returns null when no table owns the name; a
        /// known name whose set was never loaded also gives null.
        /// </summary>
        public EQ_Data get_EQ_Data(string eq_start_name) {
            foreach (Sub_EQ_Table table in _sub_EQ_Table) {
                if (table == null)
                    continue;
                EQ_Data eqdl = table.get_EQ_Data(eq_start_name);
                if (eqdl != null) {
                    return eqdl;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits a per-coefficient name at its last 'L': EqRock_L5 becomes set name EqRock_L0 with
        /// index 5, and coef[5] is replaced. Names without _L and unknown sets return false. A
        /// non-numeric suffix, an index past the array or a null coef array ends in the catch,
        /// which logs the error and returns false.
        /// </summary>
        public bool set_EQ_Item_Data(string name, string value) {
            try {
                if (name.IndexOf("_L") == -1)
                    return false;
                int index = name.LastIndexOf("L");
                string name_start_l = name.Substring(0, index + 1) + "0";
                int index_l = Convert.ToInt32(name.Substring(index + 1));
                EQ_Data eq_l = get_EQ_Data(name_start_l);
                if (eq_l == null)
                    return false;
                eq_l.coef[index_l] = value;
                return true;
            }
            catch (Exception e) {
                Console.WriteLine("" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Replaces the whole set in the first table that owns the name; returns false if no table
        /// does.
        /// </summary>
        public bool set_EQ_Data(string eq_start_name, EQ_Data eq_data_l) {
            foreach (Sub_EQ_Table table in _sub_EQ_Table) {
                if (table == null)
                    continue;
                if (table.set_EQ_Data(eq_start_name, eq_data_l))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The PRU327 header fields come first, then one line per present table from
        /// Sub_EQ_Table.ToString.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            if (_type == ICType.PRU327) {
                sb.Append($"_version_327={_version_327}").Append(Environment.NewLine);
                sb.Append($"_reserved_327={_reserved_327}").Append(Environment.NewLine);
            }
            foreach (var sub in _sub_EQ_Table) {
                if (null == sub)
                    continue;
                sb.Append(sub.ToString()).Append(Environment.NewLine);
            }
            return sb.ToString();
        }

        public List<byte> toImageData() {
            // The header is counted only as a size: 16 × 2 × 4 = 128 bytes, plus 4 on PRU327, so
            // the first table starts at 128 or 132. For example, on PRU327 a 10-byte DSP table at
            // 132 puts slot 1 at 142.
            int offset = SUB_TABLE_COUNT * 2 * sizeof(uint); // for _sub_EQ_Table[0]
            if (this._type == ICType.PRU327) {
                offset += 2 * sizeof(ushort);
            }

            List<byte> eq_data = new List<byte>();
            // Bodies are appended in slot order, and each table's _offset and _size are updated as
            // a side effect, which ToString and the directory below rely on.
            for (int i = 0; i < _sub_EQ_Table.Length; i++) {
                if (_sub_EQ_Table[i] == null)
                    continue;
                List<byte> raw = _sub_EQ_Table[i].toImageData();
                _sub_EQ_Table[i]._offset = (uint)offset;
                _sub_EQ_Table[i]._size = (uint)raw.Count;
                eq_data.AddRange(raw);
                offset += (int)_sub_EQ_Table[i]._size;
            }

            // The directory is built only after the loop, because each offset depends on the sizes
            // before it; the bodies are then appended after it.
            List<byte> dsp_param_info = new List<byte>();
            // 新增 ICType.PRU327 version & reserved
            if (this._type == ICType.PRU327) {
                dsp_param_info.AddRange(BitConverter.GetBytes(_version_327));
                dsp_param_info.AddRange(BitConverter.GetBytes(_reserved_327));
            }

            for (int i = 0; i < _sub_EQ_Table.Length; i++) {
                // Absent slots get MaxValue in both fields, the pattern the reading constructor
                // treats as no table.
                if (_sub_EQ_Table[i] == null) {
                    dsp_param_info.AddRange(BitConverter.GetBytes(uint.MaxValue));// offset
                    dsp_param_info.AddRange(BitConverter.GetBytes(uint.MaxValue));// size
                } else {
                    dsp_param_info.AddRange(BitConverter.GetBytes(_sub_EQ_Table[i]._offset));
                    dsp_param_info.AddRange(BitConverter.GetBytes(_sub_EQ_Table[i]._size));
                    Console.WriteLine($"{i}_offset=0x{_sub_EQ_Table[i]._offset:X}, 0x{_sub_EQ_Table[i]._size:X}");
                }
            }

            dsp_param_info.AddRange(eq_data);

            return dsp_param_info;
        }

        #region
        /// <summary>
        /// One directory slot: an 8-byte header (version, count, per-set size, reserved) followed
        /// by named coefficient sets, each kept as strings in EQ_Data.coef. The names and sample
        /// rates are the parent's static arrays and match _eq_data by index.
        /// </summary>
        public class Sub_EQ_Table {
            /// <summary>
            /// The reading constructor sets these and the parent's toImageData rewrites them; this
            /// table's own read and toImageData do not use them.
            /// </summary>
            public uint _offset = 0x0;
            public uint _size = 0;

            /// <summary>
            /// read stores this for every table, but only the DSP table writes it back out.
            /// </summary>
            byte[] _data = null; // for DSP_Table
            public byte _version = 1;
            /// <summary>
            /// Held in a byte, so the constructor's cast truncates a name count above 255.
            /// </summary>
            public byte _eq_count = 0;
            public ushort _eq_size = 162;// 3 bytes * 9 * 6
            public uint _reserved = 0;
            public string[] _name = null;
            public double[] _sample_rate = null;
            public EQ_Data[] _eq_data = null;
            private DSP_Param_EQ _parent;

            /// <summary>
            /// Starts with _eq_count equal to the number of names and an all-null _eq_data of that
            /// length.
            /// </summary>
            public Sub_EQ_Table(DSP_Param_EQ parent, string[] name, double[] sample_rate, ushort eq_size = 162) {
                this._parent = parent;
                this._name = name;
                this._sample_rate = sample_rate;
                this._eq_count = (byte)(name.Length);
                this._eq_size = eq_size;
                this._eq_data = new EQ_Data[this._eq_count];
            }

            public override string ToString() {
                StringBuilder sb = new StringBuilder();
                sb.Append("offset=0x" + this._offset.ToString("X").PadLeft(6, '0'));
                sb.Append(", size=0x" + this._size.ToString("X").PadLeft(6, '0'));
                sb.Append(", eq_count=" + this._eq_count);
                sb.Append(", eq_size=" + this._eq_size);
                return sb.ToString();
            }

            public bool is_DSP_Table() {
                // Tables are told apart by the length and first entry of their name array rather
                // than by slot, so the same checks work on both chip layouts.
                return (_name != null && _name.Length == 1 && _name[0].Equals(DSP_Param_EQ.DSP_Table[0]));
            }

            public bool is_ANC() {
                return (_name != null && _name.Length == DSP_Param_EQ.EQ_Names_ANC_FF.Length 
                    && _name[0].Equals(DSP_Param_EQ.EQ_Names_ANC_FF[0]));
            }

            public bool is_A2DP() {
                return (_name != null && _name.Length == DSP_Param_EQ.EQ_Names_A2DP.Length
                    && _name[0].Equals(DSP_Param_EQ.EQ_Names_A2DP[0]));
            }

            public bool is_327_PREEQ() {
                return (_name != null && _name.Length == DSP_Param_EQ.EQ_Names_PRE_EQ_327.Length
                    && _name[0].Equals(DSP_Param_EQ.EQ_Names_PRE_EQ_327[0]));
            }

            /// <summary>
            /// Parses one table body: an 8-byte header, then _eq_count sets of _eq_size bytes each.
            /// Header values from the data replace those given to the constructor, so a body with a
            /// different count or size changes how later writes pack this table.
            /// </summary>
            public void read(byte[] buf) {
                this._data = buf;
                if (is_DSP_Table())
                    return;// DSP_Table don't parse eq data
                // Only the PRU327 table named ANC_L0 to ANC_3_L0 carries extra raw blocks after
                // its coefficient sets.
                bool ff = (_parent._type == ICType.PRU327 && is_ANC());
                using (MemoryStream ms = new MemoryStream(buf)) {
                    BinaryReader br = new BinaryReader(ms);
                    _version = br.ReadByte();
                    _eq_count = br.ReadByte();
                    _eq_size = br.ReadUInt16();
                    _reserved = br.ReadUInt32();
                    int read_eq_count = this._eq_count;
                    int extra_ac_count = 0;
                    int base_eac_data = 1168;
                    // A count above 4 means extra blocks follow, each counted as four sets: a
                    // count of 12 gives (12 - 4) / 4 = 2 blocks of 1168 bytes, and 1168 = 4 × 292.
                    // _list_PAC is cleared only here, so a body with a count of 4 leaves earlier
                    // blocks in place.
                    if (ff && _eq_count > EQ_Names_ANC_FF.Length) {
                        extra_ac_count = (_eq_count - EQ_Names_ANC_FF.Length) / EQ_Names_ANC_FF.Length;
                        read_eq_count = EQ_Names_ANC_FF.Length;
                        _parent._list_PAC.Clear();
                    }
                    if (ff) {
                        // Logs the bytes left after the header against the bytes the sets and
                        // blocks need; nothing is checked.
                        long remain_len = br.BaseStream.Length - br.BaseStream.Position;
                        LogBinMsg.getLog().log("remain_len=" + remain_len);
                        LogBinMsg.getLog().log("need___len=" + (base_eac_data * (extra_ac_count + 1)));
                    }
                    this._eq_data = new EQ_Data[read_eq_count];
                    // Chooses the packing: sizes that are multiples of 54 use 3-byte values, and
                    // on PRU327 any other size uses 4-byte words. PRU281 always takes the 3-byte
                    // branch.
                    bool bit = _eq_size % 54 == 0; // 9 * 6 == 54
                    if (_parent._type == ICType.PRU327 && !bit) {
                        // Only 292 keeps full 32-bit words; other 4-byte sizes such as 176 are
                        // sign-extended from 28 bits. Words 1 and 45 are always taken as 30-bit,
                        // but a 176-byte set has only 44 words, so word 45 never occurs there.
                        bool is_32bit = (_eq_size == 292);
                        int limit = _eq_size / sizeof(int);
                        for (int i = 0; i < _eq_data.Length; i++) {
                            List<string> l_cv = new List<string>();
                            for (int j = 0; j < limit; j++) {
                                uint uint_coef = br.ReadUInt32();
                                int vv = (int)uint_coef;
                                if (!is_32bit) {
                                    vv = Utils.to28bitsSignedInt(uint_coef);
                                }
                                if (j == 1 || j == 45) {
                                    vv = Utils.to30bitsSignedInt(uint_coef);
                                }
                                l_cv.Add(vv + "");
                            }
                            this._eq_data[i] = new EQ_Data();
                            this._eq_data[i].is_32bit = is_32bit;
                            this._eq_data[i].is_28bit = !is_32bit;
                            this._eq_data[i].coef = l_cv.ToArray();
                            if (is_ANC())
                                LogBinMsg.getLog().log("anc_" + i + "=" + Utils.toStr(l_cv));
                        }
                        // Blocks are read after all coefficient sets, the same order toImageData
                        // writes them in.
                        for (int i = 0; i < extra_ac_count; i++) {
                            byte[] d = br.ReadBytes(base_eac_data);
                            _parent._list_PAC.Add(d);
                        }
                    }
                    else {
                        // Each value is three little-endian bytes sign-extended from bit 23.
                        int limit = _eq_size / 3;
                        for (int i = 0; i < _eq_data.Length; i++) {
                            List<string> l_cv = new List<string>();
                            for (int j = 0; j < limit; j++) {
                                byte[] bb = br.ReadBytes(3);
                                // The sbyte cast sign-extends the top byte before the shift: bytes
                                // 00 00 80 give -128 << 16 = -8388608, and FF FF FF gives -1.
                                int v = (int)(bb[0] | bb[1] << 8 | (sbyte)bb[2] << 16);
                                l_cv.Add(v + "");
                            }
                            this._eq_data[i] = new EQ_Data();
                            this._eq_data[i].coef = l_cv.ToArray();
                        }
                    }
                }
            }

            /// <summary>
            /// Rebuilds _eq_data from named presets for the PRU327 pre-EQ and A2DP tables, one set
            /// per listed rate, and resets _eq_count to match; other tables and PRU281 are left
            /// unchanged.
            /// </summary>
            void generate_327_test_data() {
                if (_parent._type != ICType.PRU327)
                    return;
                if (is_327_PREEQ()) {
                    double[] sr = { 44100, 48000, 88200, 96000 };
                    this._eq_count = (byte)(sr.Length);
                    this._eq_data = new EQ_Data[this._eq_count];
                    for (int i = 0; i < sr.Length; i++) {
                        EQ_Data ed = EQ_Data.getEQ_Data("EQ_ROCK");
                        ed.sample_rate = sr[i];
                        new EQ_ANC(ed, false, false, ANCType.Audio, ICType.PRU327);
                        this._eq_data[i] = ed;
                    }
                }
                else if (is_A2DP()) {
                    string[] profiles = { "EQ_ROCK", "EQ_POP", "EQ_CLASSIC", "EQ_JAZZ", "EQ_DANCE", "EQ_RNB", "Profile 1", "Profile 2", "Shooter game 1", "Shooter game 2", "Driving game 1", "Driving game 2" };
                    double[] sr = { 44100, 48000, 88200, 96000 };
                    this._eq_count = (byte)(profiles.Length * sr.Length);
                    this._eq_data = new EQ_Data[this._eq_count];
                    for (int i = 0; i < profiles.Length; i++) {
                        for (int j = 0; j < sr.Length; j++) {
                            EQ_Data ed = EQ_Data.getEQ_Data(profiles[i]);
                            ed.sample_rate = sr[j];
                            new EQ_ANC(ed, false, false, ANCType.Audio, ICType.PRU327);
                            // Profile-major order: profile i at rate j sits at i * 4 + j, so the
                            // second profile at 48000 is index 5.
                            int index = i * sr.Length + j;
                            this._eq_data[index] = ed;
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the inverse of read. The DSP table comes back as its stored raw bytes, or
            /// empty if there are none. Other tables write the 8-byte header and then each set,
            /// with missing sets zero-filled, so the body is 8 + count × _eq_size bytes plus any
            /// ANC blocks.
            /// </summary>
            public List<byte> toImageData() {
                List<byte> data = new List<byte>();
                if (is_DSP_Table()) {
                    if (this._data != null)
                        data.AddRange(this._data); // for DSP_Table
                    return data;
                }
                bool ff = (_parent._type == ICType.PRU327 && is_ANC());
                if (ff) {
                    // The written count adds four per extra block so that read can recover the
                    // number of blocks: 4 names and 2 blocks give 12. Only this table may have
                    // _eq_count differ from _eq_data.Length; elsewhere a mismatch throws before
                    // anything is written.
                    this._eq_count = (byte)(_name.Length + _parent._list_PAC.Count * 4);
                    if (_name.Length != _eq_data.Length) {
                        throw new Exception("EQ_Count Error : " + _eq_data.Length);
                    }
                }
                else if (this._eq_count != _eq_data.Length) {
                    throw new Exception("EQ_Count Error : " + _eq_data.Length);
                }
                data.Add(this._version);
                data.Add(this._eq_count);
                data.AddRange(BitConverter.GetBytes(this._eq_size));
                data.AddRange(BitConverter.GetBytes(this._reserved));
                bool bit = _eq_size % 54 == 0; // 9 * 6 == 54
                if (_parent._type == ICType.PRU327 && !bit) {
                    bool is_32bit = (_eq_size == 292);
                    for (int i = 0; i < _eq_data.Length; i++) {
                        EQ_Data ed = _eq_data[i];
                        if (ed == null || ed.coef == null) {
                            data.AddRange(new byte[_eq_size]);
                        }
                        else {
                            List<int> l_cv = ed.getCoefInt();
                            // A set must have exactly _eq_size / 4 words, for example 73 for a
                            // 292-byte table, or it throws.
                            if (l_cv.Count != _eq_size / sizeof(int)) {
                                throw new Exception("EQ_Size Error : " + l_cv.Count);
                            }
                            else {
                                for (int j = 0; j < l_cv.Count; j++) {
                                    byte[] bb = BitConverter.GetBytes(l_cv[j]);
                                    // Masks the top byte to the width the reader sign-extends:
                                    // 0x3f keeps 30 bits for words 1 and 45, and 0x0f keeps 28
                                    // bits for the other words of a non-292 table, so -1 is stored
                                    // as 0x0FFFFFFF.
                                    if (j == 1 || j == 45) {
                                        bb[3] = (byte)(bb[3] & 0x3f);// 30bit EQ
                                    }
                                    else if (!is_32bit) {
                                        bb[3] = (byte)(bb[3] & 0x0f);// 28bit EQ
                                    }
                                    data.Add(bb[0]);
                                    data.Add(bb[1]);
                                    data.Add(bb[2]);
                                    data.Add(bb[3]);
                                }
                            }
                        }
                    }
                }
                else {
                    for (int i = 0; i < _eq_data.Length; i++) {
                        EQ_Data ed = _eq_data[i];
                        if (ed == null || ed.coef == null) {
                            data.AddRange(new byte[_eq_size]);
                        }
                        else {
                            List<int> l_cv = ed.getCoefInt();
                            // Needs exactly _eq_size / 3 values, which is 54 for 162 bytes.
                            if (l_cv.Count != _eq_size / 3) {
                                throw new Exception("EQ_Size Error : " + l_cv.Count);
                            }
                            else {
                                // Only the low three bytes are written, so a value outside the
                                // signed 24-bit range loses its upper bits.
                                foreach (int v in l_cv) {
                                    byte[] bb = BitConverter.GetBytes(v);
                                    data.Add(bb[0]);
                                    data.Add(bb[1]);
                                    data.Add(bb[2]);
                                }
                            }
                        }
                    }
                }
                // Blocks follow the sets in the order they were read.
                if (ff) {
                    foreach (byte[] d in _parent._list_PAC) {
                        data.AddRange(d);
                    }
                }
                return data;
            }

            /// <summary>
            /// Sets with no data are skipped. Names drop their last character and take the index
            /// instead, so EqRock_L0 yields OffsetEQ_EqRock_L0 through OffsetEQ_EqRock_L53. The
            /// int-to-uint cast wraps negatives, so -1 becomes 0xFFFFFFFF.
            /// </summary>
            public List<List<AudioParams.DSP_param_witdh>> toDpwList() {
                List<List<AudioParams.DSP_param_witdh>> list = new List<List<AudioParams.DSP_param_witdh>>();
                for (int i = 0; i < _eq_data.Length && i < _name.Length; i++) {
                    if (_eq_data[i] == null || _eq_data[i].coef == null)
                        continue;
                    string name = _name[i];
                    name = name.Substring(0, name.Length - 1);
                    for (int j = 0; j < _eq_data[i].coef.Length; j++) {
                        try {
                            AudioParams.DSP_param_witdh dpw = new AudioParams.DSP_param_witdh();
                            dpw.name = DSP_Param_EQ.OffsetEQ_Prefix + name + j;
                            dpw.width = 1;
                            dpw.type = "U24";
                            dpw.val = (uint)(Convert.ToInt32(_eq_data[i].coef[j]));
                            List<AudioParams.DSP_param_witdh> dpw_child = new List<AudioParams.DSP_param_witdh>();
                            dpw_child.Add(dpw);
                            list.Add(dpw_child);
                        }
                        catch (Exception ex) {
                            throw ex;
                        }
                    }
                }
                return list;
            }

            public int moveTemp2EQData(Dictionary<string, uint> dicTemp) {
                // Uses the same size test as read and toImageData, so staged values are decoded
                // with the packing this table is written with.
                bool bit = _eq_size % 54 == 0; // 9 * 6 == 54
                if (_parent._type == ICType.PRU327 && !bit)
                    return moveTemp2EQData_4byte(dicTemp);
                else
                    return moveTemp2EQData_3byte(dicTemp);
            }

            /// <summary>
            /// Keys are the name minus its last character plus an index. The ANC FF/FB sets collect
            /// up to 44 FF words and then up to 29 FB words, 73 in all (292 / 4), taken as full
            /// 32-bit except each half's word 1; FB word 1 lands at position 45. Other sets collect
            /// _eq_size / 4 words sign-extended from 28 bits, with word 1 as 30-bit.
            /// </summary>
            private int moveTemp2EQData_4byte(Dictionary<string, uint> dicTemp) {
                int limit = _eq_size / sizeof(int);
                int diff = 0;
                for (int i = 0; i < _name.Length && i < _eq_data.Length; i++) {
                    string name = _name[i];
                    string fb_name = DSP_Param_EQ.getFBKey(name);
                    name = name.Substring(0, name.Length - 1);
                    List<string> l_cv = new List<string>();
                    if (fb_name != null) {
                        fb_name = fb_name.Substring(0, fb_name.Length - 1);
                        for (int j = 0; j < 44; j++) {
                            string ff_key = name + j;
                            if (dicTemp.ContainsKey(ff_key)) {
                                int v = (int)dicTemp[ff_key];
                                if (j == 1) {
                                    v = Utils.to30bitsSignedInt(dicTemp[ff_key]);
                                }
                                l_cv.Add(v.ToString());
                            }
                        }
                        for (int j = 0; j < 29; j++) {
                            string fb_key = fb_name + j;
                            if (dicTemp.ContainsKey(fb_key)) {
                                int v = (int)dicTemp[fb_key];
                                if (j == 1) {
                                    v = Utils.to30bitsSignedInt(dicTemp[fb_key]);
                                }
                                l_cv.Add(v.ToString());
                            }
                        }
                    }
                    else {
                        for (int j = 0; j < limit; j++) {
                            string key = name + j;
                            if (dicTemp.ContainsKey(key)) {
                                int v = Utils.to28bitsSignedInt(dicTemp[key]);
                                if (j == 1) {
                                    v = Utils.to30bitsSignedInt(dicTemp[key]);
                                }
                                l_cv.Add(v.ToString());
                            }
                        }
                    }
                    // A set is replaced only when every key was staged; any missing key leaves
                    // l_cv short of limit and keeps the old set. A set with no earlier data counts
                    // all its words as changed.
                    if (l_cv.Count == limit) {
                        try {
                            if (_eq_data[i] != null && _eq_data[i].coef != null)
                                diff += DSP_Param_EQ.countDiff(_eq_data[i].coef, l_cv.ToArray());
                            else {
                                diff += limit;
                            }
                        }
                        catch (Exception ex) {
                            throw ex;
                        }
                        _eq_data[i] = new EQ_Data();
                        // The flags mirror the decoding above: FF/FB sets are 32-bit and the
                        // others 28-bit.
                        _eq_data[i].is_32bit = fb_name != null;
                        _eq_data[i].is_28bit = fb_name == null;
                        _eq_data[i].coef = l_cv.ToArray();
                    }
                }
                return diff;
            }

            /// <summary>
            /// Keeps the low three bytes of each staged value and sign-extends from bit 23, so
            /// 0x00FFFFFF is stored as -1 and bits above 23 are dropped. Sets are replaced under
            /// the same all-keys rule as the 4-byte path.
            /// </summary>
            private int moveTemp2EQData_3byte(Dictionary<string, uint> dicTemp) {
                int limit = _eq_size / 3;
                int diff = 0;
                for (int i = 0; i < _name.Length && i < _eq_data.Length; i++) {
                    string name = _name[i];
                    name = name.Substring(0, name.Length - 1);
                    List<string> l_cv = new List<string>();
                    for (int j = 0; j < limit; j++) {
                        string key = name + j;
                        if (dicTemp.ContainsKey(key)) {
                            byte[] bb = BitConverter.GetBytes(dicTemp[key]);
                            int v = (int)(bb[0] | bb[1] << 8 | (sbyte)bb[2] << 16);
                            l_cv.Add(v.ToString());
                        }
                    }
                    if (l_cv.Count == limit) {
                        try {
                            if (_eq_data[i] != null && _eq_data[i].coef != null)
                                diff += DSP_Param_EQ.countDiff(_eq_data[i].coef, l_cv.ToArray());
                            else {
                                diff += limit;
                            }
                        }
                        catch (Exception ex) {
                            throw ex;
                        }
                        _eq_data[i] = new EQ_Data();
                        _eq_data[i].coef = l_cv.ToArray();
                    }
                }
                return diff;
            }


            /// <summary>
            /// Linear search by exact, case-sensitive name; returns -1 when the name is absent.
            /// </summary>
            int get_EQ_Index(string eq_start_name) {
                int eq_index = -1;
                for (int i = 0; i < _name.Length; i++) {
                    if (_name[i].Equals(eq_start_name)) {
                        eq_index = i;
                        break;
                    }
                }
                return eq_index;
            }

            /// <summary>
            /// NaN signals not found, which the parent uses to move on to the next table.
            /// </summary>
            public double get_Sample_Rate(string eq_start_name) {
                int eq_index = get_EQ_Index(eq_start_name);
                if (eq_index >= 0 && eq_index < _sample_rate.Length)
                    return _sample_rate[eq_index];
                return Double.NaN;
            }

            /// <summary>
            /// Returns null for unknown names and for indexes past _eq_data, which can be shorter
            /// than _name after read parsed a body with fewer sets.
            /// </summary>
            public EQ_Data get_EQ_Data(string eq_start_name) {
                int eq_index = get_EQ_Index(eq_start_name);
                if (eq_index == -1)
                    return null;
                if (eq_index >= _eq_data.Length)
                    return null;
                return _eq_data[eq_index];
            }

            public bool set_EQ_Data(string eq_start_name, EQ_Data eq_data_l) {
                int eq_index = get_EQ_Index(eq_start_name);
                if (eq_index == -1)
                    return false;
                if (eq_index >= _eq_data.Length)
                    return false;
                _eq_data[eq_index] = eq_data_l;
                return true;
            }

            /// <summary>
            /// Counts differences entry by entry up to the shorter table, then adopts each entry
            /// from set; entries past set's length keep their data. A null set returns 0 and
            /// changes nothing.
            /// </summary>
            public int merge(Sub_EQ_Table set) {
                if (set == null)
                    return 0;
                int diff = 0;
                for (int i = 0; i < _eq_data.Length; i++) {
                    if (i >= set._eq_data.Length)
                        break;
                    diff += DSP_Param_EQ.countDiff(
                        _eq_data[i] != null ? _eq_data[i].coef : null,
                        set._eq_data[i] != null ? set._eq_data[i].coef : null);
                    _eq_data[i] = set._eq_data[i];
                }
                return diff;
            }

        }

        #endregion
    }
}
