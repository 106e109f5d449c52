/*
 * Models a binary record as an ordered list of typed fields and converts it between field values
 * and a byte image. toGroup walks the items in list order and packs them into ItemGroup chunks.
 * Runs of UB bit fields share a chunk of up to 32 bits, a chunk led by any other field takes
 * nothing more once it holds bits, and every chunk is padded up to a whole byte. toImageData asks
 * each chunk for its bytes, while parse cuts a buffer into the same chunks and hands each chunk
 * its slice, so both need the items and their widths to be identical at both ends. Each item keeps
 * its value both as text (value_str) and as a typed array or bit string, and can validate text,
 * look up enum labels and report default min/max ranges for its type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/**
 * \u5185\u90E8\u7ED3\u6784\u4F53\u5B9A\u4E49\u3002\u4E0D\u8981\u5728\u5176\u4ED6\u5730\u65B9\u4F7F\u7528
 * 
 * */
namespace WeldaRex.enum_struct
{
    /// <summary>
    /// Holds one record layout: an identifier, a category string and the ordered items whose sizes
    /// define the byte image. toGroup and parse both consume the items front to back, so item order
    /// is byte order.
    /// </summary>
    public class Cust_Struct
    {
        /// <summary>
        /// Included in the exception and debug messages of toImageData and parse to identify which
        /// record failed.
        /// </summary>
        public byte cust_id;
        public String category;
        /// <summary>
        /// Static, so this one switch turns the log output of toGroup and parse on or off for every
        /// instance at once.
        /// </summary>
        public static bool IS_DEBUG = false;
        /// <summary>
        /// Set to true at the very start of parse, before the length check, so it stays true even
        /// when parse throws; clearData sets it back to false and copy carries it over.
        /// </summary>
        public bool has_parse = false;//\u89E3\u5F00\u8FC7\u7684\u4F1A\u91CD\u65B0\u8D4B\u6839\u636E

        /// <summary>
        /// Produces a new record with the same id, category, parse flag and items. Each item goes
        /// through Cust_Struct_item.copy, which creates a new item object but assigns the same
        /// value array references, so writing an element through one record's array is visible in
        /// the other until one side replaces that array.
        /// </summary>
        public Cust_Struct copy()
        {
            Cust_Struct ret = new Cust_Struct();
            ret.cust_id = this.cust_id;
            ret.category = this.category;
            ret.has_parse = this.has_parse;

            foreach (var v in this.items)
            {
                ret.items.Add(v.copy());
            }
            return ret;
        }

        /// <summary>
        /// Drops every item's values and text and resets has_parse, leaving types, names and widths
        /// untouched. This matters before reuse because getValueStr returns any cached value_str
        /// instead of rebuilding it from freshly filled arrays.
        /// </summary>
        public void clearData()
        {
            this.has_parse = false;
            foreach (Cust_Struct_item item in items)
            {
               item.clearData();
            }
        }

        /// <summary>
        /// Byte length of the image, taken from the padded chunk capacities. Example: UB widths 3
        /// and 4, then UB 30, then U8 width 2 give chunks of 8, 32 and 16 bits, so 56 bits and 7
        /// bytes.
        /// </summary>
        public int byteCount()
        {
            int totalBitCount = 0;
            this.toGroup(out totalBitCount);
            return totalBitCount / 8;
        }

        /// <summary>
        /// Serialises the record by concatenating each chunk's bytes in group order; the value
        /// holders that getData reads must already be filled, for instance by valueStr2value or
        /// parse.
        /// </summary>
        public byte[] toImageData()
        {
            int totalBitCount = 0;
            List<ItemGroup> list = this.toGroup(out totalBitCount);
            List<byte> data = new List<byte>();
            foreach (ItemGroup t in list)
            {
                data.AddRange(t.getData());
            }
            // Catches a chunk that produced a different number of bytes than its capacity, for
            // example a STR value longer than its width, which getData neither pads nor cuts, or a
            // 16- or 32-bit value array whose length differs from width.
            if (data.Count * 8 != totalBitCount)
            {
                throw new Exception("bit_count_not_match, cust_id=" + cust_id + ",totalBitCount=" + totalBitCount + ",dataBitCount=" + (data.Count * 8));
            }
            return data.ToArray();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name; when names repeat the first match wins, and
        /// null means no item has that name.
        /// </summary>
        public Cust_Struct_item getItem(String name)
        {
            foreach (Cust_Struct_item item in this.items)
            {
                if (item.name.Equals(name))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Splits items into chunks: the current chunk is closed and a new one opened when
        /// ItemGroup.isExceed says the next item does not fit and the chunk already holds bits.
        /// totalBitCount returns the sum of byte-rounded capacities, not the raw bit sum, so
        /// padding bits at the end of each chunk are counted.
        /// </summary>
        public List<ItemGroup> toGroup(out int totalBitCount)
        {
            LogBinMsg log = LogBinMsg.getLog();
            List<ItemGroup> list = new List<ItemGroup>();
            ItemGroup g = new ItemGroup();
            foreach (Cust_Struct_item item in items)
            {
                // The bitCount check keeps an empty chunk from being emitted; as a consequence a
                // chunk holding only zero-bit items is never closed here, and the next item joins
                // it.
                if (g.isExceed(item) && g.bitCount() > 0)
                {
                    list.Add(g);
                    g = new ItemGroup();
                }
                g.addItem(item);
            }
            // Closes the last chunk; a trailing chunk with zero bits is dropped, so an empty item
            // list yields no chunks and a total of 0.
            if (g.bitCount() > 0) list.Add(g);
            totalBitCount = 0;
            for (int i = 0; i < list.Count; i++)
            {
                ItemGroup t = list[i];

                if (IS_DEBUG)
                {
                    log.log("\t" + i + ",bitCount=" + t.bitCount() + ",capacity=" + t.capacity());
                    foreach (Cust_Struct_item item in t.items)
                    {
                        log.log("\t\t" + item.name + "," + item.width + "," + item.type);
                    }
                }
                // Capacity rounds each chunk up to a multiple of 8, so a 13-bit run of UB fields
                // counts as 16 bits.
                totalBitCount += t.capacity();
            }
            return list;
        }

        /// <summary>
        /// \u89E3\u6790\u6B64cust_struct\u7ED3\u6784
        /// </summary>
        /// <param name="buf"></param>
        public void parse(byte[] buf)
        {
            has_parse = true;
            LogBinMsg log = LogBinMsg.getLog();
            if (IS_DEBUG)
            {
                log.log("");
                log.log("cust_id=" + cust_id);
            }
            int totalBitCount = 0;
            // The chunk layout is rebuilt from the current items; the buffer must be exactly the
            // sum of the capacities in bytes, otherwise the check below throws before any item is
            // touched.
            List<ItemGroup> list = this.toGroup(out totalBitCount);
            if (IS_DEBUG)
            {
                log.log("capacity_bit_count=" + totalBitCount);
                log.log("data_len_bit_count=" + (buf.Length * 8));
            }
            if (totalBitCount != buf.Length * 8)
            {
                throw new Exception("cust_id=" + cust_id + ",capacity_bit_count=" + totalBitCount + ",data_len_bit_count=" + (buf.Length * 8));
            }
            using (BinaryReader br = new BinaryReader(new MemoryStream(buf)))
            {
                foreach (ItemGroup g in list)
                {
                    // Each chunk consumes capacity/8 bytes in group order, so the reader always
                    // advances by whole bytes; padding bits at the end of a UB chunk are read but
                    // not assigned to any item.
                    int bc = g.capacity() / 8;
                    byte[] buff = br.ReadBytes(bc);
                    // A chunk that fails to decode is logged and skipped rather than aborting the
                    // parse, so later chunks are still filled, while the failed chunk's items may
                    // keep earlier or partially written values.
                    try
                    {
                        g.putData(buff);
                    }
                    catch (Exception ex)
                    {
                        log.writeError(ex);
                    }
                }
                // Because the length was checked up front and each chunk reads exactly its
                // capacity, the debug message reports a normal end whenever all reads above
                // completed.
                if (IS_DEBUG)
                {
                    if (br.BaseStream.Position == br.BaseStream.Length)
                        log.log("parse_normal_end");
                    else log.log("parse_abnormal_end");
                }
            }
        }

        /// <summary>
        /// Ordered fields of the record; inserting, removing or reordering items changes the
        /// chunking and therefore the whole image layout.
        /// </summary>
        public List<Cust_Struct_item> items = new List<Cust_Struct_item>();

        /// <summary>
        /// One field of the record: type and width fix its size, the descriptive strings carry
        /// display data, and the value lives either in value_str as text or in the typed array or
        /// bit string matching its type.
        /// </summary>
        public class Cust_Struct_item
        {
            public Cust_Struct_item_type type;
            public String name;
            /// <summary>
            /// Meaning depends on type: number of bits for UB, number of elements for the S8 to U32
            /// arrays, and maximum byte length for STR, as bitCount shows.
            /// </summary>
            public int width;
            public String display_name;
            public String unit;//Standard Unit
            public String display_category;
            public String display_description;
            public String description;//Description
            /// <summary>
            /// Option list of label=value pairs separated by semicolons, e.g. "Off=0;On=1"; blank
            /// segments are skipped, and when a value part contains a further '=', only the text
            /// after it counts as the value.
            /// </summary>
            public String enum_;
            public String display_type;
            public String default_value;
            public String comm_attr;


            /// <summary>
            /// Typed value arrays; only the one matching type is used, and U24 values are kept in
            /// value_u32 as raw 32-bit patterns.
            /// </summary>
            public sbyte[] value_s8;
            public short[] value_s16;
            public int[] value_s32;
            public byte[] value_u8;
            public ushort[] value_u16;
            public uint[] value_u32;
            /// <summary>
            /// UB value as a string of '0' and '1' characters, most significant bit first, exactly
            /// width characters long when produced by valueStr2value or putData.
            /// </summary>
            public String value_bin;
            /// <summary>
            /// Text form of the value; getValueStr treats a non-null value_str as authoritative and
            /// returns it without looking at the arrays.
            /// </summary>
            public String value_str;

            //\u3010\u4E0B\u9650\u540E\u4E0A\u9650\u3011
            public String max_value;
            /// <summary>
            /// Optional explicit bounds for the getMax and getMin methods; null or empty means the
            /// type's default range is reported instead.
            /// </summary>
            public String min_vaule;
            //--------------\u9009\u62E9\u5B9A\u4E49\u65B9\u6CD5------------------
            /**
             * \u5224\u65AD\u503C\u5185\u5BB9\u662F\u5426\u4E3A\u7A7A
             * */
            public bool isNull()
            {
                // Reports whether the value holder for the current type is null; value_str is not
                // consulted for numeric types, and a type without a branch here, such as U24,
                // reports true.
                if (this.type == Cust_Struct_item_type.S8)
                {
                    return this.value_s8 == null;
                }
                else if (this.type == Cust_Struct_item_type.S16)
                {
                    return this.value_s16 == null;
                }
                else if (this.type == Cust_Struct_item_type.S32)
                {
                    return this.value_s32 == null;
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    return this.value_bin == null;
                }
                else if (this.type == Cust_Struct_item_type.U8)
                {
                    return this.value_u8 == null;
                }
                else if (this.type == Cust_Struct_item_type.U16)
                {
                    return this.value_u16 == null;
                }
                else if (this.type == Cust_Struct_item_type.U32)
                {
                    return this.value_u32 == null;
                }
                else if (this.type == Cust_Struct_item_type.STR)
                {
                    return this.value_str == null;
                }
                return true;
            }
            /**
             * \u5F53\u6709\u679A\u4E3E\u9009\u9879\u65F6\uFF0C\u663E\u793A\u679A\u4E3E\u7684\u6807\u7B7E
             * */
            public String getEnumDisplayValue()
            {
                // Maps the current value to its enum label. A missing or invalid option list
                // yields an empty string; otherwise the decimal form from getValueDec is compared
                // with each option value after checkValue normalises it, and the first matching
                // label wins, or the decimal value itself when none match. Example: an S8 item
                // with value_str "5" and enum_ "Low=-1; High = 05" normalises "05" to "5" and
                // returns "High".
                if (!this.isEnumOK()) return "";
                String value = this.getValueDec();
                String[] enumList = this.enum_.Split(';');
                foreach (String one in enumList)
                {
                    if (one.Trim().Length == 0) continue;
                    int index = one.IndexOf("=");
                    if (index == -1)
                    {
                        throw new Exception("enum format error, name=" + this.name);
                    }
                    String n = one.Substring(0, index).Trim();
                    String v = one.Substring(index + 1).Trim();
                    // Handles a value part that itself contains '='; for "a=b=3" the label is "a"
                    // and the value "3".
                    index = v.IndexOf("=");
                    if (index != -1)
                    {
                        v = v.Substring(index+1).Trim();
                    }
                    // Normalising both sides lets different spellings of the same number, such as
                    // leading zeros, still match.
                    v = this.checkValue(v, false);
                    if (value.Equals(v))
                    {
                        return n;
                    }
                }
                return value;
            }
            public Dictionary<string, string> enumToDic()
            {
                // Builds a label-to-normalised-value map with the same parsing as
                // getEnumDisplayValue, and throws when the option list is missing or invalid. A
                // repeated label keeps the value of its last occurrence, since the indexer
                // overwrites.
                if (!this.isEnumOK()) throw new Exception("enum_data_not_OK=" + this.enum_);

                Dictionary<string, string> dic = new Dictionary<string, string>();
                String[] enumList = this.enum_.Split(';');
                foreach (String one in enumList)
                {
                    if (one.Trim().Length == 0) continue;
                    int index = one.IndexOf("=");
                    if (index == -1)
                    {
                        throw new Exception("enum format error, name=" + this.name);
                    }
                    String n = one.Substring(0, index).Trim();
                    String v = one.Substring(index + 1).Trim();
                    index = v.IndexOf("=");
                    if (index != -1)
                    {
                        v = v.Substring(index + 1).Trim();
                    }
                    v = this.checkValue(v, false);
                    dic[n] = v;
                }
                return dic;
            }
            /**
             * \u6B64\u503C\u662F\u5426\u5728\u679A\u4E3E\u5185\u5BB9\u4E2D
             * */
            public bool isValueInEnum()
            {
                try
                {
                    // True only when the option list is present and one normalised option value
                    // equals the normalised current text; any exception, such as a bad option
                    // format or unparsable value, is printed to the console and reported as false.
                    if (this.enum_ == null || this.enum_.Length == 0) return false;
                    String value = this.checkValue(this.getValueStr(), false);

                    String[] enumList = this.enum_.Split(';');
                    foreach (String item in enumList)
                    {
                        if (item.Trim().Length == 0) continue;
                        int index = item.IndexOf("=");
                        if (index == -1)
                        {
                            throw new Exception("enum format error, name=" + this.name);
                        }
                        String n = item.Substring(0, index);
                        String v = item.Substring(index + 1).Trim();
                        index = v.IndexOf("=");
                        if (index != -1)
                        {
                            v = v.Substring(index + 1).Trim();
                        }
                        v = this.checkValue(v, false);
                        if (v.Equals(value))
                        {
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                    return false;
                }
            }
            /**
             * \u68C0\u9A8C\u679A\u4E3E\u5185\u5BB9\u662F\u5426\u6B63\u786E
             * */
            public bool isEnumOK()
            {
                // Validates the item's own option list; null or empty counts as not OK.
                if (this.enum_ == null || this.enum_.Length == 0) return false;
                return this.isEnumOK(this.enum_);
            }
            /// <summary>
            /// \u68C0\u9A8C\u679A\u4E3E\u5185\u5BB9\u662F\u5426\u6B63\u786E
            /// </summary>
            /// <param name="str"></param>
            /// <returns></returns>
            public bool isEnumOK(String str)
            {
                try
                {
                    // True only when the text is non-blank and every non-empty segment has an '='
                    // and a value that passes checkValue for this item's type; any failure is
                    // printed and turned into false, so callers never see the exception. Labels
                    // are not checked, so an empty label such as "=3" passes.
                    if (str == null || str.Trim().Length == 0) return false;
                    String[] enumList = str.Split(';');
                    foreach (String item in enumList)
                    {
                        if (item.Trim().Length == 0) continue;
                        int index = item.IndexOf("=");
                        if (index == -1)
                        {
                            throw new Exception("enum format error, name=" + this.name);
                        }
                        String n = item.Substring(0, index).Trim();
                        String v = item.Substring(index + 1).Trim();
                        index = v.IndexOf("=");
                        if (index != -1)
                        {
                            v = v.Substring(index + 1).Trim();
                        }
                        this.checkValue(v, false);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                    return false;
                }
            }
            /// <summary>
            /// \u83B7\u53D6\u65E0\u7B26\u53F7\u5411\u91CF
            /// </summary>
            /// <param name="val"></param>
            /// <returns></returns>
            public uint getUSignedInt(int val)
            {
                // Reinterprets a signed number as the unsigned bit pattern of this item's size: UB
                // uses width bits, the 8, 16, 24 and 32-bit types their own size, and STR just
                // casts. Example: -1 on an S16 item gives 65535. A type value outside the declared
                // members throws.
                uint ret = (uint)val;
                if (this.type == Cust_Struct_item_type.STR)
                {
                    return ret;
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    return getUSignedInt(val, width);
                }
                else if (this.type == Cust_Struct_item_type.U8 || this.type == Cust_Struct_item_type.S8)
                {
                    return getUSignedInt(val, 8);
                }
                else if (this.type == Cust_Struct_item_type.U16 || this.type == Cust_Struct_item_type.S16)
                {
                    return getUSignedInt(val, 16);
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    return getUSignedInt(val, 24);
                }
                else if (this.type == Cust_Struct_item_type.U32 || this.type == Cust_Struct_item_type.S32)
                {
                    return getUSignedInt(val, 32);
                }
                throw new Exception("not_support_type=" + this.type);
            }
            /// <summary>
            /// \u83B7\u5F97\u6709\u6B63\u8D1F\u53F7\u7684\u503C
            /// </summary>
            /// <param name="val"></param>
            /// <returns></returns>
            public int getSignedInt(uint val)
            {
                // Inverse of getUSignedInt: reads the low bits of val as a two's complement number
                // of this item's size. Example: 65535 on a U16 item gives -1, while 32767 stays
                // 32767.
                int ret = (int)val;
                if (this.type == Cust_Struct_item_type.STR)
                {
                    return ret;
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    return getSignedInt(ret, width);
                }
                else if (this.type == Cust_Struct_item_type.U8 || this.type == Cust_Struct_item_type.S8)
                {
                    return getSignedInt(ret, 8);
                }
                else if (this.type == Cust_Struct_item_type.U16 || this.type == Cust_Struct_item_type.S16)
                {
                    return getSignedInt(ret, 16);
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    return getSignedInt(ret, 24);
                }
                else if (this.type == Cust_Struct_item_type.U32 || this.type == Cust_Struct_item_type.S32)
                {
                    return getSignedInt(ret, 32);
                }
                throw new Exception("not_support_type=" + this.type);
            }

            //UB
            public static uint getUSignedInt(int val, int width)
            {
                // Builds a mask of the low width bits and keeps only those. Example: val -1 with
                // width 4 gives mask 0xF and result 15; width 32 also sets bit 31, so the mask is
                // all ones and val passes through; width 0 leaves the mask at 0 and returns 0.
                int mask = 0;
                for (int i = 0; i < width; i++)
                { if (i == 0) mask = 1; else mask |= 1 << i; }
                return (uint)(val & mask);
            }
            public static int getSignedInt(int val, int width)
            {
                // Sign-extends: when bit width-1 is set, every bit from width up to 31 is set too.
                // Example: val 14 (binary 1110) with width 4 has bit 3 set and becomes -2, while
                // val 6 (0110) is returned as 6.
                if (((val >> (width - 1)) & 1) > 0)
                {
                    for (int i = 31; i >= width; i--)
                    {
                        val |= 1 << i;
                    }
                }
                return val;
            }
            //\u3010\u4E0B\u9650\u540E\u4E0A\u9650\u3011
            public bool haveMinMaxValue()
            {
                // True when either bound has been given explicitly; the type defaults reported by
                // the getters do not count.
                return (this.max_value != null && this.max_value.Length > 0) || (this.min_vaule != null && this.min_vaule.Length>0);
            }
            public String getMaxValue()
            {
                // An explicit max_value wins; otherwise the largest value of the type as a decimal
                // string, e.g. 2^width - 1 for UB, so width 5 gives "31". STR has no range and
                // returns an empty string, and a type value outside the declared members throws.
                if (this.max_value != null && this.max_value.Length > 0) return this.max_value;

                if (this.type == Cust_Struct_item_type.UB)
                {
                    return (Math.Pow(2, width) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.S8)
                {
                    return (Math.Pow(2, 7) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.U8)
                {
                    return (Math.Pow(2, 8) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.S16)
                {
                    return (Math.Pow(2, 15) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.U16)
                {
                    return (Math.Pow(2, 16) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    return (Math.Pow(2, 24) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.S32)
                {
                    return (Math.Pow(2, 31) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.U32)
                {
                    return (Math.Pow(2, 32) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.STR)
                {
                    return "";
                }
                throw new Exception("unknow type=" + this.type);
            }
            public String getMinValue()
            {
                // An explicit min_vaule wins; otherwise "0" for UB and the unsigned types,
                // -2^(n-1) built by string concatenation for the signed ones (e.g. "-128" for S8),
                // and an empty string for STR.
                if (this.min_vaule != null && this.min_vaule.Length>0) return this.min_vaule;

                if (this.type == Cust_Struct_item_type.UB)
                {
                    return "0";
                }
                else if (this.type == Cust_Struct_item_type.S8)
                {
                    return "-" + Math.Pow(2, 7);
                }
                else if (this.type == Cust_Struct_item_type.U8)
                {
                    return "0";
                }
                else if (this.type == Cust_Struct_item_type.S16)
                {
                    return "-" + Math.Pow(2, 15);
                }
                else if (this.type == Cust_Struct_item_type.U16)
                {
                    return "0";
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    return "0";
                }
                else if (this.type == Cust_Struct_item_type.S32)
                {
                    return "-" + Math.Pow(2, 31);
                }
                else if (this.type == Cust_Struct_item_type.U32)
                {
                    return "0";
                }
                else if (this.type == Cust_Struct_item_type.STR)
                {
                    return "";
                }
                throw new Exception("unknow type=" + this.type);
            }
            public String getMaxValue_signed()
            {
                // Range used when a field is read as a signed quantity of its size, whatever its
                // declared signedness: U8 reports 127 like S8, U24 reports 2^23 - 1, and UB
                // 2^(width-1) - 1, e.g. 15 for width 5. An explicit max_value still wins.
                if (this.max_value != null && this.max_value.Length > 0) return this.max_value;

                if (this.type == Cust_Struct_item_type.UB)
                {
                    // UB widths of 2 or less are rejected, so such fields cannot be given a signed
                    // range through this method or getMinValue_signed.
                    if (width <= 2) throw new Exception("Error, width too small");

                    return (Math.Pow(2, width - 1) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.S8 || this.type == Cust_Struct_item_type.U8)
                {
                    return (Math.Pow(2, 7) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.S16 || this.type == Cust_Struct_item_type.U16)
                {
                    return (Math.Pow(2, 15) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    return (Math.Pow(2, 23) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.S32 || this.type == Cust_Struct_item_type.U32)
                {
                    return (Math.Pow(2, 31) - 1).ToString();
                }
                else if (this.type == Cust_Struct_item_type.STR)
                {
                    return "";
                }
                throw new Exception("unknow type=" + this.type);
            }
            public String getMinValue_signed()
            {
                // Counterpart of getMaxValue_signed giving -2^(bits-1), e.g. "-16" for a 5-bit UB
                // field or "-8388608" for U24; an explicit min_vaule still wins.
                if (this.min_vaule != null && this.min_vaule.Length > 0) return this.min_vaule;

                if (this.type == Cust_Struct_item_type.UB)
                {
                    if (width <= 2) throw new Exception("Error, width too small");

                    return "-" + Math.Pow(2, width - 1);
                }
                else if (this.type == Cust_Struct_item_type.S8 || this.type == Cust_Struct_item_type.U8)
                {
                    return "-" + Math.Pow(2, 7);
                }
                else if (this.type == Cust_Struct_item_type.S16 || this.type == Cust_Struct_item_type.U16)
                {
                    return "-" + Math.Pow(2, 15);
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    return "-" + Math.Pow(2, 23);
                }
                else if (this.type == Cust_Struct_item_type.S32 || this.type == Cust_Struct_item_type.U32)
                {
                    return "-" + Math.Pow(2, 31);
                }
                else if (this.type == Cust_Struct_item_type.STR)
                {
                    return "";
                }
                throw new Exception("unknow type=" + this.type);
            }
            //--------------\u9009\u62E9\u5B9A\u4E49\u65B9\u6CD5------------------
            public Cust_Struct_item copy()
            {
                // Field-by-field copy; arrays are reference types, so the new item shares the
                // value arrays with this one, while strings cannot be changed in place, so sharing
                // them has no visible effect.
                return new Cust_Struct_item()
                {
                    type = this.type,
                    name = this.name,
                    width = this.width,
                    display_name = this.display_name,
                    unit = this.unit,
                    display_description = this.display_description,
                    description = this.description,
                    enum_ = this.enum_,
                    display_type = this.display_type,
                    comm_attr = this.comm_attr,
                    value_s8 = this.value_s8,
                    value_s16 = this.value_s16,
                    value_s32 = this.value_s32,
                    value_u8 = this.value_u8,
                    value_u16 = this.value_u16,
                    value_u32 = this.value_u32,
                    value_bin = this.value_bin,
                    value_str = this.value_str,
                    max_value = this.max_value,
                    min_vaule = min_vaule
                };
            }

            public void clearData()
            {
                // Nulls every value holder, value_str included, so isNull reports true and
                // getValueStr returns an empty string until new values are set or parsed; type,
                // width and descriptive fields remain.
                this.value_s8 = null;
                this.value_s16 = null;
                this.value_s32 = null;
                this.value_u8 = null;
                this.value_u16 = null;
                this.value_u32 = null;
                this.value_bin = null;
                this.value_str = null;
            }

            public override String ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("type=").Append(this.type);
                sb.Append(",name=").Append(this.name);
                sb.Append(",width=").Append(this.width);
                return sb.ToString();
            }

            public byte getValueByte()
            {
                // Returns one byte: the first element for U8, or the bit string read in base 2 for
                // UB, which overflows and throws when the bits exceed 255. Any other type, or a
                // missing value, ends in the "no byte data" exception.
                if (this.type == Cust_Struct_item_type.U8)
                {
                    if (this.value_u8 != null && this.value_u8.Length > 0) return this.value_u8[0];
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    if (this.value_bin != null) return Convert.ToByte(this.value_bin, 2);
                }
                throw new Exception("no byte data");
            }

            public ushort getValueU16()
            {
                // Reads the first U16 element without checking the item type; a null or empty
                // array throws.
                if (this.value_u16 != null && this.value_u16.Length > 0) return this.value_u16[0];
                throw new Exception("Not UInt16 data");
            }

            public void valueStr2value()
            {
                try
                {
                    // Parses value_str into the holder for the item's type. Array types allocate
                    // width elements and fill them from comma- or space-separated tokens, so
                    // missing tokens leave zeros. Any failure is logged and rethrown as a new
                    // Exception naming the item, its text, type and width, with the original
                    // message appended.
                    if (this.type == Cust_Struct_item_type.S8)
                    {
                        this.value_s8 = new sbyte[this.width];
                        String[] vs = split_str(this.value_str);
                        // The loop is bounded only by the token count, so more tokens than width
                        // raise an index error, which ends in the wrapped exception below.
                        for (int i = 0; i < vs.Length; i++)
                        {
                            // The token "mute", in any letter case, is stored as -118.
                            if (vs[i].ToLower().Equals("mute"))
                            {
                                vs[i] = "-118";
                            }
                            this.value_s8[i] = Convert.ToSByte(vs[i]);
                        }
                        this.value_str = this.getValueStr();
                    }
                    else if (this.type == Cust_Struct_item_type.S16)
                    {
                        this.value_s16 = new short[this.width];
                        String[] vs = split_str(this.value_str);
                        for (int i = 0; i < vs.Length; i++)
                        {
                            this.value_s16[i] = Convert.ToInt16(vs[i]);
                        }
                        this.value_str = this.getValueStr();
                    }
                    else if (this.type == Cust_Struct_item_type.S32)
                    {
                        this.value_s32 = new int[this.width];
                        String[] vs = split_str(this.value_str);
                        for (int i = 0; i < vs.Length; i++)
                        {
                            this.value_s32[i] = Convert.ToInt32(vs[i]);
                        }
                        this.value_str = this.getValueStr();
                    }
                    else if (this.type == Cust_Struct_item_type.U8)
                    {
                        this.value_u8 = new byte[this.width];
                        String[] vs = split_str(this.value_str);
                        // Unlike the S8, S16 and S32 branches, tokens beyond width are ignored
                        // here.
                        for (int i = 0; i < vs.Length && i<this.width; i++)
                        {
                            // Special case for an item named pin_code whose whole text is
                            // "0,0,0,0": tokens without a 0x prefix are stored as their first
                            // UTF-8 byte, so each "0" becomes the character code 0x30 rather than
                            // the number 0.
                            if(this.name.Equals("pin_code") && !vs[i].ToLower().StartsWith("0x") && this.value_str.Equals("0,0,0,0")) {
                                this.value_u8[i] = UTF8Encoding.UTF8.GetBytes(vs[i])[0];
                            } else if (vs[i].Trim().Length == 0)
                            {
                                // A blank token, e.g. the middle one in "1,,2", stores 0.
                                this.value_u8[i] = 0;
                            }
                            else
                            {
                                try
                                {
                                    this.value_u8[i] = Utils.toByte(vs[i]);
                                }
                                catch (Exception x)
                                {
                                    throw x;
                                }
                            }
                        }
                        this.value_str = this.getValueStr();
                    }
                    else if (this.type == Cust_Struct_item_type.U16)
                    {
                        this.value_u16 = new ushort[this.width];
                        String[] vs = split_str(this.value_str);
                        for (int i = 0; i < vs.Length; i++)
                        {
                            // Tokens beyond width are ignored, as in the U8 and U32 branches.
                            if (i >= this.value_u16.Length) break;
                            this.value_u16[i] = Utils.toUInt16(vs[i]);
                        }
                        this.value_str = this.getValueStr();
                    }
                    else if (this.type == Cust_Struct_item_type.U32)
                    {
                        this.value_u32 = new uint[this.width];
                        String[] vs = split_str(this.value_str);
                        for (int i = 0; i < vs.Length; i++)
                        {
                            if (i >= this.value_u32.Length) break;
                            this.value_u32[i] = Utils.toUInt32(vs[i]);
                        }
                        this.value_str = this.getValueStr();
                    }
                    else if (this.type == Cust_Struct_item_type.UB)
                    {
                        // Only the text before the first space is parsed, so "5 (note)" is read as
                        // 5.
                        if (this.value_str.IndexOf(" ") != -1)
                        {
                            this.value_str = this.value_str.Split(' ')[0];
                        }
                        uint i = 0;
                        if (this.value_str == null || this.value_str.Trim().Length == 0)
                        {
                            i = 0;
                        }
                        else if (this.value_str.ToLower().StartsWith("0x"))
                        {
                            i = Convert.ToUInt32(this.value_str.Substring(2), 16);
                        }
                        else
                        {
                            i = Convert.ToUInt32(this.value_str);
                        }
                        // Builds the low width bits as a most-significant-first string: the
                        // 32-digit binary form is reversed so index j holds bit j, the first width
                        // entries are taken and reversed back. Example: width 4 and "0x1B" (27,
                        // binary 11011) keeps bits 1011, so value_bin becomes "1011". Higher bits
                        // are dropped without error, and a width above 32 runs past the 32-entry
                        // array and throws.
                        char[] b1 = Convert.ToString(i, 2).PadLeft(32, '0').ToCharArray();
                        Array.Reverse(b1);
                        char[] b = new char[width];
                        for (int j = 0; j < width; j++)
                        {
                            b[j] = b1[j];
                        }
                        Array.Reverse(b);

                        this.value_bin = new String(b);
                        if (this.name.Equals("charging_current_step")) {
                            Console.WriteLine("charging_current_step2");
                        }
                    }
                    else if (this.type == Cust_Struct_item_type.STR)
                    {
                        // STR text is kept as it is; only its UTF-8 byte length is checked against
                        // width, so a multi-byte character counts several times.
                        if (UTF8Encoding.UTF8.GetBytes(this.value_str).Length > width)
                        {
                            throw new Exception("string length exceed width");
                        }
                    }
                    else if (this.type == Cust_Struct_item_type.U24)
                    {
                        this.value_u32 = new uint[this.width];
                        String[] vs = split_str(this.value_str);
                        for (int i = 0; i < vs.Length; i++)
                        {
                            int t = Convert.ToInt32(vs[i]);
                            // Stores the signed 32-bit pattern unchanged, e.g. "-1" becomes
                            // 0xFFFFFFFF; getValueStr later reads back only the low three bytes,
                            // taking the sign from the third.
                            this.value_u32[i] = BitConverter.ToUInt32(BitConverter.GetBytes(t), 0);
                        }
                        this.value_str = this.getValueStr();
                    }
                }
                catch (Exception ex)
                {
                    LogBinMsg.getLog().writeError(ex);
                    throw new Exception("[excel value error] name=" + this.name + ",value=" + this.value_str + ",tyep=" + this.type + ",width=" + this.width + "\r\n" + ex.Message);
                }
            }

            private static String[] split_str(String value_str)
            {
                // Splits on commas when any comma is present, otherwise on single spaces; tokens
                // are not trimmed and repeated separators produce empty tokens, e.g. "1  2" gives
                // "1", "" and "2". A null text throws.
                if (value_str.IndexOf(",") == -1)
                {
                    return value_str.Split(' ');
                }
                return value_str.Split(',');
            }

            public String getValueDec()
            {
                // Returns the value with numbers in decimal: STR text unchanged, U8, U16 and U32
                // tokens converted one by one through Utils.toUInt32 and rejoined with
                // Utils.toStr, UB converted from the decimal text getValueStr gives, and signed
                // types as getValueStr already writes them.
                if (this.type == Cust_Struct_item_type.STR)
                {
                    return this.value_str;
                }
                String v = getValueStr();
                if (this.type == Cust_Struct_item_type.U8 || this.type == Cust_Struct_item_type.U16 || this.type == Cust_Struct_item_type.U32)
                {
                    if (v.Length == 0) return v;
                    // Splits value_str rather than v; the getValueStr call above has already
                    // filled value_str from the arrays when it was null, so both hold the same
                    // text here.
                    String[] vs = split_str(this.value_str);
                    List<String> ll = new List<string>();
                    for (int i = 0; i < vs.Length; i++)
                    {
                        ll.Add(Utils.toUInt32(vs[i]).ToString());
                    }
                    return Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    return Utils.toUInt32(v).ToString();
                }
                return v;
            }

            public String getValueStr()
            {
                // Cached text wins: once value_str is set it is returned as is, so after the
                // arrays are changed directly, as putData does for numeric types, the text stays
                // stale until value_str is set to null, e.g. by clearData.
                if (this.value_str != null) return this.value_str;
                if (this.type == Cust_Struct_item_type.S8)
                {
                    if (this.value_s8 == null) return "";
                    List<String> ll = new List<string>();
                    // Reads exactly width elements, so an array shorter than width throws.
                    for (int i = 0; i < this.width; i++)
                    {
                        ll.Add(value_s8[i].ToString());
                    }
                    this.value_str = Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.S16)
                {
                    if (this.value_s16 == null) return "";
                    List<String> ll = new List<string>();
                    for (int i = 0; i < this.width; i++)
                    {
                        ll.Add(value_s16[i].ToString());
                    }
                    this.value_str = Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.S32)
                {
                    if (this.value_s32 == null) return "";
                    List<String> ll = new List<string>();
                    for (int i = 0; i < this.width; i++)
                    {
                        ll.Add(value_s32[i].ToString());
                    }
                    this.value_str = Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.U8)
                {
                    if (this.value_u8 == null) return "";
                    List<String> ll = new List<string>();
                    for (int i = 0; i < this.width; i++)
                    {
                        // Unsigned values are written as 0x-prefixed upper-case hex padded to the
                        // element size, e.g. 10 in a U16 item becomes "0x000A".
                        ll.Add("0x" + value_u8[i].ToString("X").PadLeft(2, '0'));
                    }
                    this.value_str = Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.U16)
                {
                    if (this.value_u16 == null) return "";
                    List<String> ll = new List<string>();
                    for (int i = 0; i < this.width; i++)
                    {
                        ll.Add("0x" + value_u16[i].ToString("X").PadLeft(4, '0'));
                    }
                    this.value_str = Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.U32)
                {
                    if (this.value_u32 == null) return "";
                    List<String> ll = new List<string>();
                    for (int i = 0; i < this.width; i++)
                    {
                        ll.Add("0x" + value_u32[i].ToString("X").PadLeft(8, '0'));
                    }
                    this.value_str = Utils.toStr(ll);
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    if (this.value_bin == null) return "";
                    // UB gives its bit string as an unsigned decimal and, unlike the other
                    // branches, does not cache it in value_str.
                    return Convert.ToUInt32(value_bin, 2) + "";
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    if (this.value_u32 == null) return "";
                    List<String> ll = new List<string>();
                    for (int i = 0; i < this.width; i++)
                    {
                        byte[] by = BitConverter.GetBytes(this.value_u32[i]);
                        // Rebuilds a signed 24-bit number from the low three bytes, taking the
                        // sign from the third through the sbyte cast; with BitConverter's byte
                        // order on little-endian hosts, 0x00FFFFFE yields -2.
                        int ttt = by[0] | (by[1] << 8) | ((sbyte)by[2] << 16);
                        ll.Add(ttt + "");
                    }
                    this.value_str = Utils.toStr(ll);
                }
                if (this.value_str == null)
                    return "";
                return this.value_str;
            }

            public int bitCount()
            {
                // Size of the item in the image: UB uses width bits, S8, U8 and STR width bytes,
                // S16 and U16 two bytes and S32 and U32 four bytes per element; any other type,
                // such as U24, throws, which also stops toGroup.
                if (this.type == Cust_Struct_item_type.UB)
                {
                    return this.width;
                }
                if (this.type == Cust_Struct_item_type.S8)
                {
                    return this.width * 8;
                }
                if (this.type == Cust_Struct_item_type.S16)
                {
                    return this.width * 16;
                }
                if (this.type == Cust_Struct_item_type.S32)
                {
                    return this.width * 32;
                }
                if (this.type == Cust_Struct_item_type.U8)
                {
                    return this.width * 8;
                }
                if (this.type == Cust_Struct_item_type.U16)
                {
                    return this.width * 16;
                }
                if (this.type == Cust_Struct_item_type.U32)
                {
                    return this.width * 32;
                }
                if (this.type == Cust_Struct_item_type.STR)
                {
                    return this.width * 8;
                }
                throw new Exception("unknow_type=" + this.type);
            }

            /// <summary>
            /// \u5BF9\u6570\u636E\u6821\u9A8C\u5E76\u8FD4\u56DE\u6B63\u786E\u7684\u6570\u636E\u5B57\u7B26\u4E32
            /// </summary>
            /// <param name="test_str"></param>
            /// <returns></returns>
            /// <exception cref="Exception">\u53D1\u751F\u5F02\u5E38</exception>
            public String checkValue(String test_str, bool is_signed_check = false)
            {
                // Validates a text value for this item's type and returns it in normalised decimal
                // form, throwing when it does not parse or does not fit. With is_signed_check, the
                // unsigned types also accept a negative decimal within the signed range of the
                // same size and return its two's complement pattern as an unsigned number.
                if (this.type == Cust_Struct_item_type.STR)
                {
                    byte[] tb = UTF8Encoding.UTF8.GetBytes(test_str);
                    if (tb.Length > this.width)
                    {
                        throw new Exception("string length exceed, " + tb.Length + ">" + this.width);
                    }
                    return test_str;
                }
                else if (this.type == Cust_Struct_item_type.S8)
                {
                    // Signed types go through Convert, so range and format errors throw and the
                    // result is canonical, e.g. "-05" becomes "-5".
                    sbyte t = Convert.ToSByte(test_str);
                    return t.ToString();
                }
                else if (this.type == Cust_Struct_item_type.S16)
                {
                    short t = Convert.ToInt16(test_str);
                    return t.ToString();
                }
                else if (this.type == Cust_Struct_item_type.S32)
                {
                    int t = Convert.ToInt32(test_str);
                    return t.ToString();
                }
                else if (this.type == Cust_Struct_item_type.U16)
                {
                    try
                    {
                        ushort t = Utils.toUInt16(test_str);
                        return t.ToString();
                    }
                    catch (Exception ex)
                    {
                        // Fallback for text the unsigned parse rejected: with is_signed_check a
                        // 16-bit signed number is accepted and re-read as its unsigned pattern,
                        // e.g. "-1" gives 65535; without it the original exception is rethrown.
                        if (is_signed_check)
                        {
                            int t = Convert.ToInt16(test_str.Trim());
                            ushort val = BitConverter.ToUInt16(BitConverter.GetBytes(t), 0);
                            return val.ToString();
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
                else if (this.type == Cust_Struct_item_type.U32)
                {
                    try
                    {
                        uint t = Utils.toUInt32(test_str);
                        return t.ToString();
                    }
                    catch (Exception ex)
                    {
                        if (is_signed_check)
                        {
                            int t = Convert.ToInt32(test_str.Trim());
                            return BitConverter.ToUInt32(BitConverter.GetBytes(t),0).ToString();
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
                else if (this.type == Cust_Struct_item_type.UB)
                {
                    uint t;
                    try
                    {
                        t = Utils.toUInt32(test_str);
                        // The unsigned value must fit in width bits, judged by the length of its
                        // binary form; width 3 and "9" (1001, four digits) throws with range 0~7.
                        // This throw is caught below as well, so with is_signed_check the text is
                        // then tried as a signed value.
                        if (Convert.ToString((long)t, 2).Length > width)
                        {
                            throw new Exception("value range = 0~" + (Math.Pow(2.0, width) - 1) + "  : " + test_str);
                        }
                        return t.ToString();
                    }
                    catch (Exception ex)
                    {
                        if (is_signed_check)
                        {
                            // Signed fallback: the value must lie in -2^(width-1) to 2^(width-1)-1
                            // and is returned as its low width bits. Example: width 4 and "-3" has
                            // range -8..7, its 32-bit binary form ends in 1101, giving 13. For "9"
                            // in width 3 this check (-4~3) throws instead.
                            int sign = Convert.ToInt32(test_str);
                            int min = -(int)Math.Pow(2.0, width - 1);
                            int max = (int)Math.Pow(2.0, width - 1)-1;
                            if (sign < min || sign > max) {
                                throw new Exception("value range = " + min + "~" + max + "  : " + test_str);
                            }
                            String tmp = Convert.ToString(sign, 2);
                            return Convert.ToUInt32(tmp.Substring(tmp.Length - width, width), 2).ToString();
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
                else if (this.type == Cust_Struct_item_type.U8)
                {
                    try
                    {
                        byte t = Utils.toByte(test_str);
                        return t.ToString();
                    }
                    catch (Exception ex)
                    {
                        if (is_signed_check)
                        {
                            // Signed fallback for U8: a value in -128..127 is returned as its byte
                            // pattern, e.g. "-1" gives 255.
                            return ((byte)Convert.ToSByte(test_str)).ToString();
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                }
                else if (this.type == Cust_Struct_item_type.U24)
                {
                    // U24 text is only parsed as a 32-bit integer and returned as its canonical
                    // decimal string.
                    int t = Convert.ToInt32(test_str);
                    return t.ToString();
                }
                throw new Exception("unkonw_type=" + this.type);
            }
        }
        public enum Cust_Struct_item_type
        {
            /// <summary>
            /// UB is 0 and each later member takes the next integer, so inserting a member in the
            /// middle renumbers every member after it. UB marks a bit field whose width is a count
            /// of bits.
            /// </summary>
            UB = 0, S8, U8, S16, U16, U24, S32, U32, STR
        }

        /// <summary>
        /// One chunk of the image: either a run of UB bit fields packed least significant bit first
        /// into at most 32 bits, or a chunk led by one field of another type. getData and putData
        /// convert between the chunk's items and its capacity()/8 bytes.
        /// </summary>
        public class ItemGroup
        {
            /// <summary>
            /// Set when any UB item is added; isExceed uses it to keep non-UB items out of a chunk
            /// that already holds bit fields.
            /// </summary>
            private bool _has_UB = false;
            public List<Cust_Struct_item> items = new List<Cust_Struct_item>();
            /// <summary>
            /// Bits per byte, used when padding and slicing the UB bit string.
            /// </summary>
            private const int BIT_COUNT = 8;

            /// <summary>
            /// Decides whether item i must start a new chunk: yes if the chunk is led by a non-UB
            /// field, yes if it holds UB fields and i is not UB, otherwise yes only when the
            /// combined bits would pass 32. Example: a chunk of UB 10 and UB 20 accepts UB 2 (32
            /// bits) but not UB 3 (33).
            /// </summary>
            internal bool isExceed(Cust_Struct_item i)
            {
                if (this.items.Count > 0)
                {
                    if (this.items[0].type != Cust_Struct_item_type.UB) return true;
                }
                if (this._has_UB && i.type != Cust_Struct_item_type.UB) return true;

                return this.bitCount() + i.bitCount() > 32;
            }

            internal void addItem(Cust_Struct_item i)
            {
                // addItem does no fit check itself, so toGroup asks isExceed before each call.
                if (i.type == Cust_Struct_item_type.UB) this._has_UB = true;
                this.items.Add(i);
            }

            public bool HasUB
            {
                get
                {
                    return _has_UB;
                }
            }

            /// <summary>
            /// Raw sum of the items' bit counts, without byte padding; it throws for any item type
            /// bitCount cannot size.
            /// </summary>
            public int bitCount()
            {
                int ret = 0;
                foreach (Cust_Struct_item i in items)
                {
                    ret += i.bitCount();
                }
                return ret;
            }

            /// <summary>
            /// Rounds the bit total up to a whole number of bytes, e.g. 13 becomes 16 and 16 stays
            /// 16.
            /// </summary>
            public int capacity()
            {
                int bc = this.bitCount();
                if (bc % 8 == 0)
                {
                    return bc;
                }
                bc += (8 - bc % 8);
                return bc;
            }


            internal byte[] getData()
            {
                // The first item decides the encoding: a non-UB lead item is written alone from
                // its typed value, and only when it is UB are all items packed as bits.
                Cust_Struct_item i = this.items[0];
                if (i.type == Cust_Struct_item_type.STR)
                {
                    byte[] bs = UTF8Encoding.UTF8.GetBytes(i.value_str);
                    List<byte> ll = new List<byte>();
                    ll.AddRange(bs);
                    // Pads the UTF-8 bytes with zeros up to width; text already longer than width
                    // is emitted at full length, and toImageData then throws on its length check.
                    for (int j = 0; j < i.width - bs.Length; j++)
                    {
                        ll.Add((byte)0);
                    }
                    return ll.ToArray();
                }
                else if (i.type == Cust_Struct_item_type.S8)
                {
                    byte[] arr = new byte[i.width];
                    for (int j = 0; j < i.width; j++)
                    {
                        // S8 values are written as their byte pattern, e.g. -1 as 0xFF.
                        arr[j] = (byte)i.value_s8[j];
                    }
                    return arr;
                }
                else if (i.type == Cust_Struct_item_type.U8)
                {
                    byte[] arr = new byte[i.width];
                    for (int j = 0; j < i.width; j++)
                    {
                        arr[j] = i.value_u8[j];
                    }
                    return arr;
                }
                else if (i.type == Cust_Struct_item_type.S16)
                {
                    List<byte> ll = new List<byte>();
                    foreach (short s in i.value_s16)
                    {
                        // Multi-byte values use BitConverter, so each element is written in the
                        // host's byte order (least significant byte first on little-endian
                        // machines), and every element of the array is written regardless of
                        // width.
                        ll.AddRange(BitConverter.GetBytes(s));
                    }
                    return ll.ToArray();
                }
                else if (i.type == Cust_Struct_item_type.S32)
                {
                    List<byte> ll = new List<byte>();
                    foreach (int s in i.value_s32)
                    {
                        ll.AddRange(BitConverter.GetBytes(s));
                    }
                    return ll.ToArray();
                }
                else if (i.type == Cust_Struct_item_type.U16)
                {
                    List<byte> ll = new List<byte>();
                    foreach (ushort s in i.value_u16)
                    {
                        ll.AddRange(BitConverter.GetBytes(s));
                    }
                    return ll.ToArray();
                }
                else if (i.type == Cust_Struct_item_type.U32)
                {
                    List<byte> ll = new List<byte>();
                    foreach (uint s in i.value_u32)
                    {
                        ll.AddRange(BitConverter.GetBytes(s));
                    }
                    return ll.ToArray();
                }
                int bitCount = 0;
                StringBuilder sb = new StringBuilder();
                // Concatenates each UB item's bits least significant first, so the first item
                // fills the lowest bits of the first byte and each later item continues above it.
                // A null value_bin throws here.
                foreach (Cust_Struct_item item in items)
                {
                    if (item.type != Cust_Struct_item_type.UB)
                    {
                        throw new Exception("error:" + item.ToString());
                    }
                    String strTmp = item.value_bin;
                    char[] cc = strTmp.ToCharArray();
                    Array.Reverse(cc);
                    strTmp = new String(cc);
                    sb.Append(strTmp);
                    bitCount += item.width;
                }
                // Catches a value_bin whose length differs from its item's width, which would
                // otherwise shift every following field.
                if (sb.Length != bitCount)
                {
                    throw new Exception("bitCount error=" + items[0].name + "\r\nbitCount=" + bitCount + "\r\n" + sb.ToString());
                }
                // Pads with zero bits to a byte boundary; those padding bits end up as the high
                // bits of the last byte.
                int less = bitCount % BIT_COUNT;
                if (less > 0)
                {
                    less = BIT_COUNT - less;
                    bitCount += less;
                    for (int k = 0; k < less; k++)
                    {
                        sb.Append("0");
                    }
                }
                byte[] ret = new byte[bitCount / BIT_COUNT];
                String strBin = sb.ToString();
                // Each 8-character slice is reversed back to most-significant-first and read as
                // one byte. Example: UB widths 3 and 4 holding "101" (5) and "0011" (3) give
                // "1011100", padded "10111000", reversed "00011101", byte 0x1D = 29, which is 5 +
                // (3 << 3).
                for (int k = 0; k < ret.Length; k++)
                {
                    String t = strBin.Substring(k * 8, 8);
                    char[] tc = t.ToCharArray();
                    Array.Reverse(tc);
                    t = new String(tc);
                    ret[k] = Convert.ToByte(t, 2);
                }
                return ret;
            }

            internal void putData(byte[] data)
            {
                // Inverse of getData: a non-UB lead item is filled from data alone, otherwise the
                // bits are handed out to the UB items in order. data must hold at least the item's
                // size, which parse provides by passing capacity()/8 bytes; the numeric branches
                // leave value_str as it was.
                Cust_Struct_item i = this.items[0];
                if (i.type == Cust_Struct_item_type.STR)
                {
                    List<Byte> ll = new List<byte>();
                    foreach (byte t in data)
                    {
                        // STR text ends at the first zero byte; with no zero byte, all width bytes
                        // are decoded as UTF-8.
                        if (t == 0) break;
                        ll.Add(t);
                    }
                    data = ll.ToArray();
                    i.value_str = UTF8Encoding.UTF8.GetString(data);
                    return;
                }
                else if (i.type == Cust_Struct_item_type.S8)
                {
                    i.value_s8 = new sbyte[i.width];
                    for (int j = 0; j < i.width; j++)
                    {
                        i.value_s8[j] = (sbyte)data[j];
                    }
                    return;
                }
                else if (i.type == Cust_Struct_item_type.S16)
                {
                    i.value_s16 = new short[i.width];
                    int t = 0;
                    int s = 0;
                    // Elements are read in BitConverter host order at 2-byte steps (4 for the
                    // 32-bit types), matching what getData writes.
                    while (t < i.width)
                    {
                        i.value_s16[t] = BitConverter.ToInt16(data, s);
                        t++;
                        s += 2;
                    }
                    return;
                }
                else if (i.type == Cust_Struct_item_type.S32)
                {
                    i.value_s32 = new int[i.width];
                    int t = 0;
                    int s = 0;
                    while (t < i.width)
                    {
                        i.value_s32[t] = BitConverter.ToInt32(data, s);
                        t++;
                        s += 4;
                    }
                    return;
                }
                else if (i.type == Cust_Struct_item_type.U8)
                {
                    i.value_u8 = new byte[i.width];
                    for (int j = 0; j < i.width; j++)
                    {
                        i.value_u8[j] = data[j];
                    }
                    return;
                }
                else if (i.type == Cust_Struct_item_type.U16)
                {
                    i.value_u16 = new ushort[i.width];
                    int t = 0;
                    int s = 0;
                    while (t < i.width)
                    {
                        i.value_u16[t] = BitConverter.ToUInt16(data, s);
                        t++;
                        s += 2;
                    }
                    return;
                }
                else if (i.type == Cust_Struct_item_type.U32)
                {
                    i.value_u32 = new uint[i.width];
                    int t = 0;
                    int s = 0;
                    while (t < i.width)
                    {
                        i.value_u32[t] = BitConverter.ToUInt32(data, s);
                        t++;
                        s += 4;
                    }
                    return;
                }
                //UB
                StringBuilder binary = new StringBuilder();
                // Each byte is expanded least significant bit first, rebuilding the stream getData
                // produced; e.g. 29 (00011101) becomes "10111000".
                foreach (byte bb in data)
                {
                    char[] cc = Convert.ToString(bb, 2).PadLeft(8, '0').ToCharArray();
                    Array.Reverse(cc);
                    binary.Append(new String(cc));
                }
                foreach (Cust_Struct_item item in items)
                {
                    if (item.type != Cust_Struct_item_type.UB)
                    {
                        throw new Exception("error:" + item.ToString());
                    }
                    // Each UB item takes the next width bits and stores them reversed, most
                    // significant first; continuing the example, widths 3 and 4 receive "101" and
                    // "0011". Padding bits left at the end are not assigned.
                    String strTmp = binary.ToString().Substring(0, item.width);
                    binary.Remove(0, item.width);
                    char[] cc = strTmp.ToCharArray();
                    Array.Reverse(cc);
                    strTmp = new String(cc);
                    item.value_bin = strTmp;
                }
            }
        }
    }
}
