/*
 * Loads a file of zero-separated strings into a table keyed by each string's starting byte offset,
 * and renders them printf-style with 4-byte argument values. The constructor fills the table and,
 * through toStr, a list of the distinct % sequences it meets. printf maps an address to an offset
 * and calls replace, which hands each specifier to printfCase. check_print_format runs every
 * string through replace to gather format errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
//传入原始的printf的format字符串
//再传入printf参数转换成string
namespace WeldaRex {
    public class TracerDatabase {
        /// <summary>
        /// Receives printf's format-error lines; it is set from LogBinMsg.getLog() at construction,
        /// and setLog ignores null.
        /// </summary>
        private LogBinMsg _log ;
        public void setLog(LogBinMsg log) {
            if (log == null) {
                return;
            }
            this._log = log;
        }
        System.Collections.Generic.Dictionary<UInt32, String> _dicDB = new System.Collections.Generic.Dictionary<uint, string>();
        System.Collections.Generic.List<String> _listAllFormat = new System.Collections.Generic.List<string>();
        /// <summary>
        /// A missing file throws before the try, so that exception is not wrapped; read failures
        /// are logged and rethrown with the file name.
        /// </summary>
        public TracerDatabase(String fn) {
            if (!System.IO.File.Exists(fn)) {
                throw new Exception("file_not_found=" + fn);
            }
            this._log = LogBinMsg.getLog();
            try {
                byte[] buf = System.IO.File.ReadAllBytes(fn);
                System.Collections.Generic.List<String> listAllText = new System.Collections.Generic.List<string>();
                System.Collections.Generic.List<byte> listTmp = new System.Collections.Generic.List<byte>();
                UInt32 offset = 0;
                // Each run of non-zero bytes is one string, keyed by the index of its first byte;
                // runs of zeros only separate strings. E.g. bytes a b 0 0 c d give 0 = ab and 4 =
                // cd.
                for (int i = 0; i < buf.Length; i++) {
                    if (buf[i] == 0) {
                        if (listTmp.Count != 0) {
                            this._dicDB[offset] = this.toStr(listTmp);
                            listAllText.Add("0x" + offset.ToString("X").PadLeft(4, '0') + "=" + this.toStr(listTmp));
                            listTmp.Clear();
                        }
                    } else {
                        if (listTmp.Count == 0) {
                            offset = (UInt32)i;
                        }
                        listTmp.Add(buf[i]);
                    }
                }
                if (listTmp.Count > 0) {//最後一行
                    this._dicDB[offset] = this.toStr(listTmp);
                    listAllText.Add("0x" + offset.ToString("X").PadLeft(4, '0') + "=" + this.toStr(listTmp));
                    listTmp.Clear();
                }
            } catch (Exception exc) {
                LogBinMsg.getLog().writeError(exc);
                throw new Exception("load Tracer Database fail : " + fn + "\r\n" + exc.Message);
            }
        }
        //檢查所有Tracer的文字格式
        public static void check_print_format(string filename) {
            TracerDatabase db = new TracerDatabase(filename);
            List<Byte[]> listAll = new List<byte[]>();
            // Six zero arguments make every numeric specifier render 0; specifiers past the sixth
            // stay as text instead of failing.
            for (int i = 0; i < 6; i++) {
                listAll.Add(new Byte[4]);
            }
            StringBuilder sb_err = new StringBuilder();
            // All failures are gathered into one exception, one line per offset; they come from
            // printfCase, e.g. %ld, whose width text l is not a number.
            foreach (KeyValuePair<UInt32, String> kp in db._dicDB) {
                try {
                    String msg = db.replace(kp.Value, listAll.ToArray());//應該不會有例外的problem
                } catch (Exception) {
                    sb_err.Append("[FORMAT_ERROR] offset=0x" + kp.Key.ToString("X").PadLeft(8, '0') + ", " + kp.Value).Append(Environment.NewLine);
                }
            }
            if (sb_err.Length > 0) {
                throw new Exception(sb_err.ToString());
            }


        }
        //底層程式 printf("statistic %d\r\n",(int)other_info);


        private String toStr(System.Collections.Generic.List<byte> listTmp) {
            // Trimming here does not shift the key, which is the offset of the untrimmed run.
            String line = System.Text.Encoding.UTF8.GetString(listTmp.ToArray()).Trim();
            //判斷是否有設定printf
            System.Collections.Generic.List<Char> listPF = new List<char>();
            String lower = line.ToLower();
            // A % starts a sequence that ends at d, x, u, s, p or ), and each new sequence text is
            // recorded; the returned line keeps its case.
            for (int i = 0; i < lower.Length; i++) {
                Char ch = lower[i];
                if (ch == '%') {
                    listPF.Add(ch);
                } else if (listPF.Count == 0) {//沒有%出現
                    continue;
                } else {
                    listPF.Add(ch);
                    //當成結束標記
                    if (ch == 'd' || ch == 'x' || ch == 'u' || ch == 's' || ch == 'p' || ch == ')') {
                        String str_op = new String(listPF.ToArray());
                        if (!this._listAllFormat.Contains(str_op)) {
                            this._listAllFormat.Add(str_op);
                        }
                        listPF.Clear();
                    }
                }
            }
            return line;
        }
        //必須是相同的格式
        public String replace(String msg, params byte[][] datas) {
            // Sequence characters are kept lowercased, so a sequence echoed as text, such as %X
            // with no argument left, comes out as %x.
            System.Collections.Generic.List<Char> listDest = new List<char>();
            System.Collections.Generic.List<Char> listPF = new List<char>();
            int index_data = -1;
            for (int i = 0; i < msg.Length; i++) {
                Char ch = msg[i];
                Char lower_ch = Char.ToLower(ch);
                if (lower_ch == '%') {
                    listPF.Add(lower_ch);
                } else if (listPF.Count == 0) {//沒有%出現
                    listDest.Add(ch);
                } else {
                    listPF.Add(lower_ch);
                    //當成結束標記
                    if (lower_ch == 'd' || lower_ch == 'x' || lower_ch == 'u' || lower_ch == 's' || lower_ch == 'p') {
                        index_data++;//先+
                        if (index_data >= datas.Length) {//超出顯示範圍
                            listDest.AddRange(listPF);
                            listPF.Clear();
                            continue;
                        }
                        listDest.AddRange(this.printfCase(new string(listPF.ToArray()), datas[index_data]));
                        listPF.Clear();
                    } else {
                        // A ) ends the sequence as literal text, so (50%) stays (50%); other
                        // characters, such as digits, a minus sign or l, extend the sequence.
                        if (ch == ')') {
                            listDest.AddRange(listPF);
                            listPF.Clear();
                        }
                        //繼續加
                    }
                }
            }
            if (listPF.Count > 0) {//末端不是%的數據接在後端
                listDest.AddRange(listPF);
                listPF.Clear();
            }
            return new String(listDest.ToArray());
        }
        /// <summary>
        /// Text between % and the last letter is a zero-fill width: %5d with 12 gives 00012, and a
        /// negative width fills on the right, so %-5d gives 12000. %d has no width, and a width
        /// that is not an integer makes Convert.ToInt32 throw. data needs at least four bytes.
        /// </summary>
        private string printfCase(String op, byte[] data) {
            String num = op.Replace("%", "");
            int length = 0;
            if (num.Length > 1) {
                num = num.Substring(0, num.Length - 1);
                length = Convert.ToInt32(num);
            }
            Boolean is_pre_zero = true;
            if (length < 0) {//後面補0
                length = Math.Abs(length);
                is_pre_zero = false;
            }
            String result;
            // From bytes FF FF FF FF, %x gives FFFFFFFF, %u, %p and %s give 4294967295, and %d
            // gives -1.
            if (op.EndsWith("x")) {//16進制
                result = BitConverter.ToUInt32(data, 0).ToString("X");
            } else if (op.EndsWith("u") || op.EndsWith("p")) {//p為指標 pointer
                result = BitConverter.ToUInt32(data, 0).ToString();
            } else if (op.EndsWith("s")) {//s為字串
                result = BitConverter.ToUInt32(data, 0).ToString();
            } else if (op.EndsWith("d")) {//d
                result = BitConverter.ToInt32(data, 0).ToString();
            } else {
                throw new Exception("unknow_printf_op=" + op);
            }
            if (is_pre_zero) {
                return result.PadLeft(length, '0');
            }
            return result.PadRight(length, '0');
        }
        public String getPrintF(UInt32 offset) {
            if (!this._dicDB.ContainsKey(offset)) {
                return "not_found_offset=0x" + offset.ToString("X").PadLeft(4, '0');
            }
            return this._dicDB[offset];
        }
        /// <summary>
        /// Address 0x10000120 looks up the string that began at byte 0x120. An unknown offset
        /// returns null, while a format failure is logged and returned as a [FORMAT_ERROR] line
        /// holding the raw format.
        /// </summary>
        public String printf(UInt32 offset_origion, params byte[][] datas) {
            try {
                // An address below 0x10000000 either wraps to an offset missing from the table or
                // overflows into the outer catch; both give null.
                UInt32 offset = offset_origion - 0x10000000;
                if (!this._dicDB.ContainsKey(offset)) {
                    return null;
                }
                string format = this._dicDB[offset];
                try {
                    format = this.replace(format, datas);
                    return format;
                } catch (Exception exc) {
                    this._log.log("[FORMAT_ERROR] offset=0x" + offset_origion.ToString("X").PadLeft(8, '0') + ", " + format + "," + exc.Message);
                    return "[FORMAT_ERROR] offset=0x" + offset_origion.ToString("X").PadLeft(8, '0') + ", " + format;
                }
            } catch (Exception) {
                return null;
            }
        }
    }
}
