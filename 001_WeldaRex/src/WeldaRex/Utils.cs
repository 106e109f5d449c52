/*
 * Static helpers for a desktop tool. They parse text into numbers, bytes, dictionaries, versions
 * and CSV fields, and they pad, align, batch and reorder byte buffers. Other helpers decode and
 * cut WAV data through WaveHeader, wrap data in GZip plus AES, look up XML children, and fill
 * WinForms combo boxes with serial port names. Every method is static and no fields exist, so
 * calls share no state; methods are linked only where one calls another, for example toListInt32
 * through toInt32, toBdAddr through fromStr, and the zip/encrypt pairs through zipBytes,
 * unzipBytes and AesCrypto. The combo-box loaders re-register their own SelectedIndexChanged
 * handlers, so choosing the trailing "Refresh" item rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.IO.Compression;
using System.IO;
using System.Windows.Forms;

namespace WeldaRex
{
    /// <summary>
    /// Holds static methods only; there is nothing to construct or initialise before calling them.
    /// </summary>
    public class Utils
    {

        /// <param name="enums">example : Web Site=0;service=2;, Website=0, service=2</param>
        public static Dictionary<string, string> enumToDic(string enums)
        {

            // Splits on ';', then on '=', and maps the right-hand side to the left, so "Web
            // Site=0;service=2;" gives {"0":"Web Site","2":"service"}. Pieces without exactly one
            // '=' are skipped, including the empty piece after a trailing ';'. When two names
            // share a value, the later name wins.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (string si in enums.Split(new char[] { ';' }))
            {
                string[] sa = si.Split(new char[] { '=' });
                if (sa.Length == 2)
                {
                    sa[0] = sa[0].Trim();
                    sa[1] = sa[1].Trim();
                    dic[sa[1]] = sa[0];
                }
            }

            return dic;

        }

        public static UInt64 imageVersion2Long(string version_str)
        {
            string[] ss = version_str.Split(new char[] { '.' });
            byte[] buf = new byte[8];
            for (int i = ss.Length - 1, j = 0; i >= 0 && j < buf.Length; i--, j++)
            {
                buf[j] = Convert.ToByte(ss[i]);
            }

            return BitConverter.ToUInt64(buf, 0);
        }

        /// <summary>
        /// Compares dot-separated versions part by part, as numbers where both parts are numeric,
        /// and a missing part counts as 0. For example "1.6.9" comes before "1.6.10".
        /// </summary>
        public static int compareVersion(string a, string b)
        {
            // With a null argument, string.Compare orders null before any string and treats two
            // nulls as equal.
            if (a == null || b == null) return string.Compare(a, b);
            string[] pa = a.Split('.');
            string[] pb = b.Split('.');
            for (int k = 0; k < Math.Max(pa.Length, pb.Length); k++)
            {
                string sa = k < pa.Length ? pa[k].Trim() : "0";
                string sb = k < pb.Length ? pb[k].Trim() : "0";
                long na, nb;
                // A part is compared as a number only when both sides parse as long; otherwise the
                // two parts are compared as text. "1.6" against "1.6.0" compares "0" with the
                // padded "0" and returns 0.
                int c = (long.TryParse(sa, out na) && long.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.Compare(sa, sb);
                if (c != 0) return c;
            }
            return 0;
        }


        public static string[] shareRead(string fn)
        {
            string[] lines = new string[0];

            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing. A missing file throws from the FileStream constructor.
            using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                StreamReader sr = new StreamReader(fs);
                string str = null;
                List<string> list = new List<string>();
                while ((str = sr.ReadLine()) != null)
                {
                    // Whitespace-only lines are dropped, but lines that are kept are not trimmed.
                    if (str.Trim().Length > 0)
                    {
                        list.Add(str);
                    }
                }

                lines = list.ToArray();
            }

            return lines;

        }


        /// <summary>
        /// 往后补0
        /// </summary>
        public static byte[] fillZero(byte[] buf, int len)
        {
            // Returns the same array instance, not a copy, when it is already long enough. It
            // never truncates.
            if (buf.Length >= len)
            {
                return buf;
            }

            // A new byte array starts zeroed, so only the prefix is copied: [1,2] with len 4 gives
            // [1,2,0,0].
            byte[] data = new byte[len];
            Array.Copy(buf, data, buf.Length);

            return data;
        }

        public static bool isPowerOf2(double val)
        {
            // Accepts any value whose base-2 logarithm is a whole number: 1024 gives 10 and
            // passes, 12 gives about 3.58 and fails, and 0.5 gives -1, so negative powers also
            // pass. A negative input gives NaN, which never equals itself, so it returns false.
            double d = Math.Log(val, 2);
            double d1 = Math.Ceiling(d);
            return d == d1;
        }


        public static string[] split_str(string line)
        {
            List<string> list = new List<string>();
            // Runs of separators leave empty pieces, which are dropped, so "a, b\tc" gives
            // ["a","b","c"].
            foreach (string s in line.Split(new char[] { ',', ' ', '\t' }))
            {
                string str = s.Trim();
                if (str.Length > 0)
                {
                    list.Add(str);
                }
            }
            return list.ToArray();
        }

        public static List<double[]> parseToNumber(string[] lines)
        {
            List<double[]> list = new List<double[]>();
            foreach (string str in lines)
            {
                if (str.Trim().Length == 0)
                {
                    continue;
                }

                string[] sa = str.Trim().Split(new char[] { ',' });
                double pv = Convert.ToDouble(sa[0].Trim());
                double hv = Convert.ToDouble(sa[1].Trim());

                double[] rr = new double[2];
                rr[0] = pv;
                rr[1] = hv;
                list.Add(rr);
            }
            return list;
        }

        public static Dictionary<string, string> toDic(string[] lines)
        {

            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                // Splits at the first comma only, so "key, a,b;" maps "key" to "a,b" after the
                // single trailing ';' is removed. Lines without a comma are ignored, and a
                // repeated key keeps its last value.
                int i = line.IndexOf(",");
                if (i != -1)
                {
                    string key = line.Substring(0, i).Trim();
                    string val = line.Substring(i + 1).Trim();
                    if (val.EndsWith(";"))
                    {
                        val = val.Substring(0, val.Length - 1);
                    }
                    dic[key] = val;
                }
            }

            return dic;
        }

        /// <summary>
        /// Reads the whole file into memory and decodes it like the byte overload.
        /// </summary>
        public static List<int> readWaveData(String fn)
        {
            return readWaveData(File.ReadAllBytes(fn));
        }


        public static List<int> readWaveData(byte[] buf)
        {

            // WaveHeader.read leaves the reader just past the header, so the next Subchunk2Size
            // bytes are the sample data. ReadBytes returns fewer bytes when the buffer is shorter.
            BinaryReader br = new BinaryReader(new MemoryStream(buf));
            WaveHeader wh = WaveHeader.read(br);
            br = new BinaryReader(new MemoryStream(br.ReadBytes((int)wh.Subchunk2Size)));
            List<int> list = new List<int>();
            // Every two bytes are read as one signed 16-bit little-endian sample, whatever
            // BitsPerSample says; readWaveDataHeader is the variant that switches on the bit
            // depth. Samples of all channels stay interleaved in one list.
            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                list.Add(br.ReadInt16());
            }

            return list;

        }


        /// <summary>
        /// Returns the parsed header with two extra fields filled in: the duration in _totalSecond
        /// and the decoded samples in _listVal.
        /// </summary>
        public static WaveHeader readWaveDataHeader(byte[] buf)
        {

            BinaryReader br = new BinaryReader(new MemoryStream(buf));
            WaveHeader wave = WaveHeader.read(br);
            byte[] real_data = br.ReadBytes((int)wave.Subchunk2Size);
            if (wave.ByteRate > 0)
            {
                // Duration is data bytes over bytes per second, so 88200 bytes at a ByteRate of
                // 44100 gives 2.0 s. A zero ByteRate leaves _totalSecond at its existing value
                // instead of dividing by zero.
                wave._totalSecond = (double)wave.Subchunk2Size / (double)wave.ByteRate;
            }
            br = new BinaryReader(new MemoryStream(real_data));
            List<int> list = new List<int>();
            while (br.BaseStream.Position < br.BaseStream.Length)
            {
                if (wave.BitsPerSample == 16)
                {
                    list.Add((int)br.ReadInt16());
                }
                else if (wave.BitsPerSample == 8)
                {
                    // 8-bit samples are read as signed bytes, and 32-bit samples as signed
                    // integers.
                    list.Add((int)br.ReadSByte());
                }
                else if (wave.BitsPerSample == 32)
                {
                    list.Add((int)br.ReadInt32());
                }
                else if (wave.BitsPerSample == 24)
                {
                    Byte[] bsa = br.ReadBytes(3);
                    // The low two bytes are taken as unsigned and the top byte is cast to sbyte,
                    // so bit 23 sign-extends. Bytes FF FF FF give -1, 00 00 80 give -8388608, and
                    // FF FF 7F give 8388607.
                    int val = bsa[0] | (bsa[1] << 8) | (sbyte)bsa[2] << 16;
                    list.Add(val);
                }
                else
                {
                    // Any bit depth other than 8, 16, 24 or 32 throws, so no partial sample list
                    // is returned.
                    throw new System.Exception("not_support_BitsPerSample=" + wave.BitsPerSample);
                }
            }

            wave._listVal = list;
            return wave;
        }

        public static byte[] cut_wave(byte[] buf, double from_sec, double to_sec)
        {

            BinaryReader br = new BinaryReader(new MemoryStream(buf));
            WaveHeader wave = WaveHeader.read(br);
            byte[] real_data = br.ReadBytes((int)wave.Subchunk2Size);

            // wav_sec is the clip length in seconds. to_sec is clamped to it and from_sec to zero,
            // so out-of-range times are cut at the clip edges instead of throwing.
            double wav_sec = wave.Subchunk2Size / wave.ByteRate;

            if (to_sec > wav_sec)
            {
                to_sec = wav_sec;
            }
            if (from_sec < 0)
            {
                from_sec = 0;
            }

            // Times become byte offsets into the data chunk. With a ByteRate of 32000, 1.5 s to
            // 2.0 s gives from_i 48000 and len 16000.
            int from_i = (int)(from_sec * wave.ByteRate);
            int len = (int)(to_sec * wave.ByteRate) - from_i;

            // An empty or reversed range throws. If from_i plus len runs past the data, GetRange
            // also throws ArgumentException.
            if (len <= 0)
            {
                throw new Exception("cut_wave length error");
            }

            List<byte> wav_list = new List<byte>();
            wav_list.AddRange(real_data);
            byte[] wav_data_cut = wav_list.GetRange(from_i, len).ToArray();

            // Bytes per sample, used to turn the cut length back into a sample count for the
            // header.
            int dataLength = wave.BitsPerSample / 8;

            MemoryStream ms_out = new MemoryStream();
            // Writes a fresh header ahead of the cut bytes. It passes the source bit depth and
            // sample rate, a constant 1, and the cut length divided by bytes per sample, so 16000
            // bytes at 16 bits gives 8000.
            WaveHeader.WriteWavHeader(ms_out,
                false,
                1,
                wave.BitsPerSample,
                (int)wave.SampleRate,
                wav_data_cut.Length
                     / dataLength);
            ms_out.Write(wav_data_cut, 0, wav_data_cut.Length);

            return ms_out.ToArray();

        }

        /// <summary>
        /// Turns a Form into a borderless child control that fills its container. TopLevel must be
        /// false before a Form can be added to another control's Controls collection; WinForms
        /// throws otherwise.
        /// </summary>
        public static void removeFormBorder(Form f)
        {
            f.BringToFront();
            f.Dock = DockStyle.Fill;
            f.TopLevel = false;
            f.FormBorderStyle = FormBorderStyle.None;
            f.Visible = true;
        }

        /// <param name="is_fill_FF">组包满之后，若剩余长度 比 batch还小，则补0xFF</param>
        public static List<List<byte>> formBatch(byte[] buf, int[] batch_sizes, bool is_fill_FF = false)
        {

            // Cuts buf into batches, each round taking the first size in batch_sizes that fits.
            // The last size is treated as the upper bound for the leftover tail, so sizes are
            // meant to run from largest to smallest. With [16,4] and 22 bytes the result is 16,
            // then 4, then 2 bytes, which become 4 bytes with 0xFF padding. An empty buf yields an
            // empty list.
            List<List<byte>> list = new List<List<byte>>();
            List<byte> holder = new List<byte>();


            holder.AddRange(buf);
            int batch_size_max = batch_sizes[batch_sizes.Length - 1];
            while (holder.Count > 0)
            {

                foreach (int batch_size in batch_sizes)
                {
                    if (holder.Count >= batch_size)
                    {

                        // GetRange copies, so the RemoveRange that follows does not change the
                        // batch already stored.
                        list.Add(holder.GetRange(0, batch_size));
                        holder.RemoveRange(0, batch_size);
                        break;
                    }
                }

                if (holder.Count == 0)
                {
                    break;
                }

                // A tail shorter than the last size is emitted as one final batch and the loop
                // ends. With is_fill_FF it is padded with 0xFF up to that size.
                if (holder.Count < batch_size_max)
                {
                    List<byte> remain = new List<byte>();
                    remain.AddRange(holder);
                    holder.Clear();
                    if (is_fill_FF)
                    {
                        int n = batch_size_max - remain.Count;
                        if (n > 0)
                        {
                            for (int i = 0; i < n; i++)
                            {
                                remain.Add((byte)0xFF);
                            }
                        }
                    }
                    list.Add(remain);
                }
            }
            return list;
        }

        /// <param name="is_fill_FF">组包满之后，若剩余长度 比 batch还小，则补0xFF</param>
        public static List<List<byte>> formBatch(byte[] buf, int batch_size, bool is_fill_FF = false)
        {

            // Cuts buf into consecutive chunks of batch_size bytes; 10 bytes with size 4 gives 4,
            // 4 and 2 bytes.
            List<List<byte>> list = new List<List<byte>>();
            List<byte> group = new List<byte>();

            foreach (byte b in buf)
            {
                group.Add(b);
                if (group.Count >= batch_size)
                {
                    list.Add(group);
                    group = new List<byte>();
                }
            }

            if (group.Count > 0)
            {
                list.Add(group);
                // The short last group is padded after it is already in the list. This still works
                // because the list holds a reference to the same group object, so 2 bytes become 4
                // with two 0xFF.
                if (is_fill_FF)
                {
                    int n = batch_size - group.Count;
                    if (n > 0)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            group.Add((byte)0xFF);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Walks BLE advertising data, where each entry is a length byte followed by that many
        /// bytes, the first being the type. It returns the first name entry found, or "" if there
        /// is none. For 02 01 06 05 09 41 42 43 44 the flags entry is skipped and "ABCD" is
        /// returned.
        /// </summary>
        public static string getBLE_Name(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return "";
            }

            using (MemoryStream ms = new MemoryStream(data))
            {
                BinaryReader br = new BinaryReader(ms);
                while (true)
                {

                    // Zero-length entries carry no type byte and are skipped until the data ends.
                    byte len = br.ReadByte();
                    if (len == 0)
                    {
                        if (br.BaseStream.Position == br.BaseStream.Length)
                        {
                            break;
                        }
                        continue;
                    }

                    // A length byte that is the last byte has no type after it, so the walk stops.
                    if (br.BaseStream.Position == br.BaseStream.Length)
                    {
                        break;
                    }
                    byte flag = br.ReadByte();
                    // ReadBytes returns fewer than len - 1 bytes when the entry is truncated, so a
                    // cut-off name is decoded from what is there.
                    byte[] plain_text = br.ReadBytes(len - 1);
                    // Types 0x08 and 0x09 are the shortened and complete local name in Bluetooth
                    // advertising data. The name is decoded as UTF-8 and trimmed.
                    if (flag == 0x08 || flag == 0x09)
                    {
                        //UTF8
                        string str = Encoding.UTF8.GetString(plain_text).Trim();
                        if (str.Contains("Remote"))
                        {
                            // Names containing "Remote" are passed to the log with the whole
                            // advertising buffer in hex.
                            LogBinMsg.getLog().log("\tadv_data_id=" + flag + ",data=" + BitConverter.ToString(data));
                        }
                        return str;
                    }

                    if (br.BaseStream.Position == br.BaseStream.Length)
                    {
                        break;
                    }
                }

            }

            return "";
        }


        /// <summary>
        /// Matches when every term of the filter appears in str as a substring, ignoring case.
        /// Terms are separated by spaces, commas or tabs. A null or blank filter matches
        /// everything, and an empty str matches no non-blank filter. "ble remote" matches "Remote
        /// BLE v2".
        /// </summary>
        public static bool isMatchFilter(string str, string filter)
        {
            if (filter == null)
            {
                return true;
            }
            filter = filter.Trim().ToLower();
            if (filter.Length == 0)
            {
                return true;
            }

            str = str.ToLower();
            if (str.Length == 0)
            {
                return false;
            }

            string[] filters = filter.Split(new char[] { ' ', ',', '\t' });
            bool b = true;
            foreach (string f in filters)
            {
                // Runs of separators produce empty terms, which are skipped so they do not count
                // as matches.
                if (f.Trim().Length == 0)
                {
                    continue;
                }

                if (str.IndexOf(f) == -1)
                {
                    b = false;
                    break;
                }
            }

            return b;

        }

        public static string toStr(int[] val)
        {
            // The toStr overloads join values with "," and no spaces. [1,2,3] gives "1,2,3", and
            // an empty input gives "".
            StringBuilder sb = new StringBuilder();
            foreach (int d in val)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(d);
            }
            return sb.ToString();
        }
        public static string toStr(double[] val)
        {
            // Copies into a List<double> to reuse the list overload. Doubles are formatted with
            // the current culture.
            List<double> dds = new List<double>();
            dds.AddRange(val);
            return toStr(dds);
        }

        public static string toStr(List<double> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (double d in list)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(d);
            }
            return sb.ToString();
        }

        public static string toStr(List<int> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (int d in list)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(d);
            }
            return sb.ToString();
        }

        public static string toStr(List<uint> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (uint d in list)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(d);
            }
            return sb.ToString();
        }
        public static string toStr(List<string> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string d in list)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(d);
            }
            return sb.ToString();
        }

        public static Dictionary<string, byte> reverseKV(Dictionary<byte, string> dic)
        {
            // Swaps keys and values. When two keys share a value, the one enumerated last wins. A
            // null map gives an empty map.
            Dictionary<string, byte> new_dic = new Dictionary<string, byte>();
            if (dic == null)
            {
                return new_dic;
            }
            foreach (KeyValuePair<byte, string> kv in dic)
            {
                new_dic[kv.Value] = kv.Key;
            }
            return new_dic;
        }

        public static Dictionary<string, ushort> reverseKV(Dictionary<ushort, string> dic)
        {
            // Same inversion as the byte overload, for ushort keys.
            Dictionary<string, ushort> new_dic = new Dictionary<string, ushort>();
            if (dic == null)
            {
                return new_dic;
            }
            foreach (KeyValuePair<ushort, string> kv in dic)
            {
                new_dic[kv.Value] = kv.Key;
            }
            return new_dic;
        }

        public static List<string> toListString(string str)
        {
            List<string> list = new List<string>();
            if (str == null || str.Trim().Length == 0)
            {
                return list;
            }

            // Splits on commas and newlines; Trim also removes the '\r' of CRLF text, so "a,
            // b\r\nc" gives [a,b,c].
            string[] sa = str.Split(new char[] { ',', '\n' });
            foreach (string s in sa)
            {
                if (s.Trim().Length != 0)
                {
                    list.Add(s.Trim());
                }
            }
            return list;
        }

        public static List<double> toListDbl(string str)
        {
            List<double> list = new List<double>();
            if (str == null || str.Trim().Length == 0)
            {
                return list;
            }

            string[] sa = str.Split(new char[] { ',' ,' ','\t'});
            foreach (string s in sa)
            {
                if (s.Trim().Length != 0)
                {
                    list.Add(Convert.ToDouble(s));
                }
            }
            return list;
        }

        public static List<int> toListInt32(string str)
        {
            List<int> list = new List<int>();
            if (str == null || str.Trim().Length == 0)
            {
                return list;
            }
            // Splits on commas only and parses each piece with toInt32, so "0x10, 5" gives [16,
            // 5].
            string[] sa = str.Split(new char[] { ',' });
            foreach (string s in sa)
            {
                if (s.Trim().Length != 0)
                {
                    list.Add(toInt32(s));
                }
            }
            return list;
        }

        public static List<uint> toListUInt32(string str)
        {
            List<uint> list = new List<uint>();
            if (str == null || str.Trim().Length == 0)
            {
                return list;
            }
            // Same as toListInt32 but through toUInt32, so negative numbers throw.
            string[] sa = str.Split(new char[] { ',' });
            foreach (string s in sa)
            {
                if (s.Trim().Length != 0)
                {
                    list.Add(toUInt32(s));
                }
            }
            return list;
        }

        public static byte[] getReverseCopy(byte[] data)
        {
            if (data == null) return null;

            // Copies before reversing, so the caller's array is left unchanged. Null input gives
            // null.
            byte[] new_data = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                new_data[i] = data[i];
            }
            Array.Reverse(new_data);
            return new_data;
        }

        /// <summary>
        /// eg: 16.23.12.22
        /// </summary>
        public static byte[] checkNByteString(string str, int n)
        {
            try
            {

                string[] sa = str.Split(new char[] { '.' });
                if (sa.Length != n)
                {
                    throw new Exception("input error");
                }
                byte[] buf = new byte[n];
                for (int i = 0; i < n; i++)
                {
                    buf[i] = Convert.ToByte(sa[i]);
                }

                return buf;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Every failure, including a wrong part count, is rethrown as one "input error="
                // message that includes the input. The original message goes only to the console.
                throw new Exception("input error=" + str);
            }
        }

        /// <summary>
        /// Pads data to length with fill_data. Input that is already long enough is returned as the
        /// same instance, and null gives null.
        /// </summary>
        public static byte[] fillData(byte[] data, int length, byte fill_data)
        {
            if (data == null)
            {
                return null;
            }
            if (data.Length >= length)
            {
                return data;
            }

            byte[] new_buf = new byte[length];
            // The whole new buffer is filled first and the data copied over its start, so only the
            // tail keeps the fill byte: [1,2] to length 4 with 0xFF gives [1,2,FF,FF].
            for (int i = 0; i < new_buf.Length; i++)
            {
                new_buf[i] = fill_data;
            }

            Array.Copy(data, new_buf, data.Length);

            return new_buf;

        }

        public static byte[] fillFF(byte[] data, int length)
        {
            return fillData(data, length, 0xFF);
        }


        /// <summary>
        /// Only 4, 16 and 64 are accepted as alignment. An already aligned buffer is returned as
        /// the same instance; otherwise a padded copy is returned.
        /// </summary>
        public static byte[] fourBytesAlignment(byte[] buf, int alignment = 4, byte fill_byte = 0xFF)
        {
            switch (alignment)
            {
                case 4:
                case 16:
                case 64:
                    break;
                default:
                    throw new Exception("error alignment");
            }

            if (buf.Length % alignment == 0)
            {
                return buf;
            }
            List<byte> list = new List<byte>();
            list.AddRange(buf);
            fourBytesAlignment(list, alignment, fill_byte);
            return list.ToArray();
        }

        /// <summary>
        /// Image Length must be 4-byte alignment
        /// </summary>
        /// <param name="list"></param>
        public static void fourBytesAlignment(List<byte> list, int alignment = 4, byte fill_byte = 0xFF)
        {
            switch (alignment)
            {
                case 4:
                case 16:
                case 64:
                    break;
                default:
                    throw new Exception("error alignment");
            }

            // Pads the list in place. With 10 bytes and alignment 16, remain is 10 and 6 fill
            // bytes are added, giving 16.
            int remain = list.Count % alignment;
            if (remain > 0)
            {
                Console.WriteLine("remain=" + remain);
                int n = alignment - remain;

                for (int i = 0; i < n; i++)
                {
                    byte ff = fill_byte;
                    list.Add(ff);
                }

            }


        }

        /// <summary>
        /// Joins the values of the keys that are present, in key order. Commas inside a value
        /// become '_' so the joined fields stay separable. Missing keys are skipped, which shifts
        /// later fields left: {a:"1,2", b:"3"} with keys [a,c,b] gives "1_2,3".
        /// </summary>
        public static string getVal(Dictionary<string, string> dic, string[] keys)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string key in keys)
            {
                if (dic.ContainsKey(key))
                {
                    if (sb.Length > 0) sb.Append(",");
                    string s = dic[key];
                    if (dic[key].Contains(",")) s = s.Replace(",", "_");
                    sb.Append(s);
                }
            }
            return sb.ToString();
        }

        public static string getVal(Dictionary<string, string> dic, string key)
        {
            // Returns "" for a missing key instead of throwing.
            if (dic.ContainsKey(key))
            {
                return dic[key];
            }
            return "";
        }

        public static UInt64 toUInt64(string s)
        {
            // The toUInt64, toInt32, toUInt32, toUInt16 and toByte helpers trim and lowercase
            // their input. A "0x" prefix selects hex; anything else is parsed as decimal. "0x1F"
            // gives 31, and "1F" throws FormatException. Values out of range throw
            // OverflowException.
            s = s.ToLower().Trim();
            if (s.StartsWith("0x"))
            {
                return Convert.ToUInt64(s.Substring(2), 16);
            }
            return Convert.ToUInt64(s);
        }
        public static Int32 toInt32(string s)
        {
            s = s.ToLower().Trim();
            if (s.StartsWith("0x"))
            {
                // Convert.ToInt32 with base 16 reads the digits as two's complement, so
                // "0xffffffff" gives -1 instead of overflowing.
                return Convert.ToInt32(s.Substring(2), 16);
            }
            return Convert.ToInt32(s);
        }

        public static UInt32 toUInt32(string s)
        {
            s = s.ToLower().Trim();
            if (s.StartsWith("0x"))
            {
                return Convert.ToUInt32(s.Substring(2), 16);
            }
            return Convert.ToUInt32(s);
        }
        public static UInt16 toUInt16(string s)
        {
            s = s.ToLower().Trim();
            if (s.StartsWith("0x"))
            {
                return Convert.ToUInt16(s.Substring(2), 16);
            }
            return Convert.ToUInt16(s);
        }

        public static Byte toByte(string s)
        {
            s = s.ToLower().Trim();
            if (s.StartsWith("0x"))
            {
                return Convert.ToByte(s.Substring(2), 16);
            }
            return Convert.ToByte(s);
        }

        public static byte[] unzipBytes(byte[] buf)
        {
            // Decompresses a whole GZip buffer in memory. Input that is not GZip makes the
            // GZipStream throw InvalidDataException.
            MemoryStream compressedMemStream = new MemoryStream(buf);
            MemoryStream decompressedMemStream = new MemoryStream();
            using (GZipStream decompressionStream = new GZipStream(compressedMemStream, CompressionMode.Decompress))
            {
                CopyStream(decompressionStream, decompressedMemStream);
            }
            return decompressedMemStream.ToArray();

        }


        public static void CopyStream(Stream input, Stream output)
        {
            // Copies in 32 KiB chunks until Read returns 0. It does not rewind, flush or close
            // either stream.
            byte[] buffer = new byte[32768];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }



        public static byte[] unzipDecryptBytes(byte[] buf)
        {
            // Decrypts first and then decompresses; zipEntryptBytes does the reverse, compressing
            // first and then encrypting, so the two must stay in matching order.
            return unzipBytes(WeldaRex.util.crypto.AesCrypto.AesDecryptBytes(buf));
        }

        /// <summary>
        /// Inverse of zipEntrypt(String): decrypt, decompress, then decode the bytes as UTF-8.
        /// </summary>
        public static String unzipDecrypt(byte[] buf)
        {
            byte[] b = unzipBytes(WeldaRex.util.crypto.AesCrypto.AesDecryptBytes(buf));
            return System.Text.Encoding.UTF8.GetString(b);
        }

        public static String unzipDecrypt(String filename)
        {
            if (!File.Exists(filename))
            {
                string str_name = filename;
                // The error shows the path relative to the working directory: with C:\app as the
                // working directory, C:\app\data\x.bin is reported as "\data\x.bin".
                if (str_name.StartsWith(Environment.CurrentDirectory))
                {
                    str_name = str_name.Substring(Environment.CurrentDirectory.Length);
                }
                throw new Exception("file not found : " + str_name);
            }

            byte[] b = unzipBytes(WeldaRex.util.crypto.AesCrypto.AesDecryptBytes(File.ReadAllBytes(filename)));
            return System.Text.Encoding.UTF8.GetString(b);
        }
        public static byte[] zipEntryptBytes(byte[] buf)
        {
            return WeldaRex.util.crypto.AesCrypto.AesEncryptBytes(zipBytes(buf));
        }

        public static byte[] zipEntrypt(String text)
        {
            return WeldaRex.util.crypto.AesCrypto.AesEncryptBytes(zipBytes(Encoding.UTF8.GetBytes(text)));
        }

        public static void zipEntrypt(String filename, String text)
        {
            String jstr = text;
            byte[] f_bytes = WeldaRex.util.crypto.AesCrypto.AesEncryptBytes(zipBytes(Encoding.UTF8.GetBytes(jstr)));
            // Overwrites any existing file with the compressed and encrypted UTF-8 text.
            File.WriteAllBytes(filename, f_bytes);
        }

        public static byte[] zipBytes(byte[] buf)
        {
            MemoryStream uncompressedMemStream = new MemoryStream(buf);
            MemoryStream compressedMemStream = new MemoryStream();
            // The GZipStream writes its final block and footer only when disposed, so ToArray must
            // come after the using block. MemoryStream.ToArray still works after the stream is
            // closed.
            using (GZipStream compressionStream = new GZipStream(compressedMemStream, CompressionMode.Compress))
            {
                CopyStream(uncompressedMemStream, compressionStream);
            }
            return compressedMemStream.ToArray();
        }

        public static string getUTF8(byte[] data)
        {
            if (data == null)
            {
                return "";
            }

            // remove 0x00
            List<byte> list = new List<byte>();
            foreach (byte b in data)
            {
                // Stops at the first zero byte, C-string style, so anything after the terminator
                // is ignored.
                if (b == 0) break;
                list.Add(b);
            }
            return Encoding.UTF8.GetString(list.ToArray());
        }

        public static string getASCII(byte[] data)
        {
            // remove 0x00
            List<byte> list = new List<byte>();
            // Same zero-terminator rule as getUTF8. ASCII decoding turns bytes above 0x7F into
            // '?'.
            foreach (byte b in data)
            {
                if (b == 0) break;
                list.Add(b);
            }
            return Encoding.ASCII.GetString(list.ToArray());

        }


        /// <summary>
        /// Produces a hex dump in two-byte words of four hex digits, nwords words per line, with an
        /// optional "0x&lt;addr&gt; : " prefix on each line. Bytes inside a word keep their buffer
        /// order.
        /// </summary>
        public static string toBinaryText(byte[] buf, int nwords = 8, bool has_addr = false, uint addr = 0)
        {
            StringBuilder sb = new StringBuilder();
            List<byte> list = new List<byte>();
            int nwords_count = 0;

            // The address width fits the highest address, rounded up to an even digit count: 300
            // bytes from addr 0 gives 0x12C, which is 3 digits, so the width is 4 and lines begin
            // "0x0000 : ".
            int addr_length = (buf.Length + addr).ToString("X").Length;
            if (addr_length % 2 != 0)
            {
                addr_length++;
            }

            for (int i = 0; i < buf.Length; i++)
            {
                byte b = buf[i];
                // A prefix is written only at the start of each line, that is, when no word has
                // been written on the line and no byte is waiting.
                if (nwords_count == 0 && list.Count == 0 && has_addr)
                {
                    sb.Append("0x" + (i + addr).ToString("X").PadLeft(addr_length, '0')).Append(" : ");
                }
                list.Add(b);
                if (list.Count == 2)
                {
                    sb.Append(BitConverter.ToString(list.ToArray()).Replace("-", "")).Append(" ");
                    nwords_count++;
                    list.Clear();
                }

                // With the default of 8 words, each line holds 16 bytes. A buffer that ends
                // exactly on a line boundary also ends with a newline.
                if (nwords_count >= nwords)
                {
                    sb.Append(Environment.NewLine);
                    nwords_count = 0;
                }

            }

            // An odd final byte is printed alone as two hex digits.
            if (list.Count > 0)
            {
                sb.Append(BitConverter.ToString(list.ToArray()).Replace("-", "")).Append(" ");
            }

            return sb.ToString();
        }

        public static String uintToVersionText(uint i)
        {
            byte[] buf = BitConverter.GetBytes(i);
            Array.Reverse(buf);
            return toVersionText(buf);
        }

        public static byte[] fromVersionText(string version_str)
        {
            // Parses each part through toByte, so "0x10.2" gives [16,2]. There is no limit on the
            // number of parts.
            string[] ss = version_str.Split(new char[] { '.' });
            byte[] buf = new byte[ss.Length];
            for (int i = 0; i < ss.Length; i++)
            {
                buf[i] = toByte(ss[i]);
            }
            return buf;
        }

        public static String toVersionText(byte[] data)
        {
            // Writes each byte in decimal, joined by dots; null or empty input gives "".
            if (data == null || data.Length == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in data)
            {
                if (sb.Length > 0)
                {
                    sb.Append(".");
                }
                sb.Append(b.ToString());
            }
            return sb.ToString();
        }

        public static byte[] toBdAddr(string str)
        {
            // fromStr accepts ':', '-' or space separators, and the bytes are then reversed:
            // "11:22:33:44:55:66" gives [66,55,44,33,22,11]. Anything other than six bytes throws.
            byte[] data = fromStr(str);
            Array.Reverse(data);
            if (data.Length != 6)
            {
                throw new Exception("BD Addr format error [" + str + "]");
            }
            return data;
        }

        public static ulong toBdAddrU64(string bd_addr)
        {
            // Strips the separators and parses the rest as one hex number: "11:22:33:44:55:66"
            // gives 0x112233445566. More than 16 hex digits throws OverflowException.
            bd_addr = bd_addr.Replace(":", "");
            bd_addr = bd_addr.Replace("-", "");
            bd_addr = bd_addr.Replace(" ", "");
            bd_addr = bd_addr.Replace("_", "");

            return Convert.ToUInt64(bd_addr, 16);

        }

        public static String getBdAddrText(byte[] bd_addr)
        {
            if (bd_addr == null)
            {
                return "";
            }

            if (bd_addr.Length == 0)
            {
                return "";
            }

            // Reverses a copy, so this inverts toBdAddr without touching the caller's array.
            // BitConverter writes uppercase hex, so [66,55,44,33,22,11] gives "11:22:33:44:55:66".
            byte[] bd = new byte[bd_addr.Length];
            Array.Copy(bd_addr, bd, bd_addr.Length);
            Array.Reverse(bd);
            return BitConverter.ToString(bd).Replace("-", ":");
        }


        public static int to30bitsSignedInt(uint val)
        {
            // When either bit 31 or bit 29 is set, the low 30 bits are kept and the top two bits
            // are forced on. 0x3FFFFFFF gives -1, 0x20000000 gives -536870912, and 0x1FFFFFFF
            // stays 536870911.
            uint up_bit = val & 0xA0000000u;
            if (up_bit > 0)
                return ((int)val & 0x3FFFFFFF | unchecked((int)0xC0000000));
            else
                return ((int)val & 0x3FFFFFFF);

        }

        public static int to28bitsSignedInt(uint val)
        {
            // When either bit 31 or bit 27 is set, the low 28 bits are kept and the top four bits
            // are forced on. 0x0FFFFFFF gives -1, 0x08000000 gives -134217728, and 0x07FFFFFF is
            // unchanged.
            uint up_bit = val & 0x88000000u;
            if (up_bit > 0)
                return ((int)val & 0x0FFFFFFF | unchecked((int)0xF0000000));
            else
                return ((int)val & 0x0FFFFFFF);

        }


        public static int to3byteSignedInt(uint val)
        {
            // Takes the low three bytes and sign-extends from bit 23 through the sbyte cast; the
            // top byte is ignored. 0x00FFFFFF gives -1, 0x00800000 gives -8388608, and 0x007FFFFF
            // gives 8388607.
            byte[] buf = BitConverter.GetBytes(val);
            int n32 = buf[0] | (buf[1] << 8) | (sbyte)buf[2] << 16;
            return n32;
        }


        /// <summary>
        /// Applies the same three-byte sign extension to each element.
        /// </summary>
        public static List<int> to3byteSignedInt(List<uint> list)
        {
            List<int> new_list = new List<int>();

            foreach (uint n in list)
            {
                byte[] buf = BitConverter.GetBytes(n);
                int n32 = buf[0] | (buf[1] << 8) | (sbyte)buf[2] << 16;
                new_list.Add(n32);
            }
            return new_list;

        }
        public static List<List<string>> fromCsv(String[] lines)
        {
            List<List<string>> list = new List<List<string>>();
            foreach (string line in lines)
            {
                List<string> ls = fromCsvStr(line);
                // Lines that yield no fields, such as empty lines, are skipped rather than added
                // as empty rows.
                if (ls.Count == 0)
                    continue;

                list.Add(ls);
            }
            return list;
        }

        public static List<string> fromCsvStr(string line)
        {
            List<string> list = new List<string>();
            StringBuilder sb = new StringBuilder();

            bool is_quot = false;
            // Text between double quotes is taken as it is, commas included. Outside quotes, each
            // comma ends a field. `a,"b,c",d` gives [a, "b,c", d].
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '\"')
                {
                    if (is_quot)
                    {
                        list.Add(sb.ToString());
                        sb = new StringBuilder();
                        is_quot = false;
                        // After a closing quote, the field is emitted and the next character is
                        // skipped on the assumption that it is the separating comma, which keeps
                        // that comma from producing an extra empty field.
                        i++;
                    }
                    else
                    {
                        is_quot = true;
                    }
                    continue;
                }

                if (is_quot)
                {
                    sb.Append(c);
                    continue;
                }

                if (c == ',')
                {
                    list.Add(sb.ToString());
                    sb = new StringBuilder();
                    continue;
                }
                sb.Append(c);

            }

            // A final empty field is not added, so "a,b," gives two fields while "a,,b" gives
            // three, the middle one empty.
            if (sb.Length > 0)
            {
                list.Add(sb.ToString());
                sb = new StringBuilder();
            }

            return list;
        }

        public static double mean(List<int> list)
        {
            // An empty list gives 0 rather than NaN. The sum is kept in a double, so large int
            // totals do not overflow.
            if (list.Count == 0)
            {
                return 0;
            }
            double sum = 0;
            foreach (int d in list)
            {
                sum += d;
            }

            return sum / list.Count;
        }

        //mehtod to save the gridview with comma as delimiter
        //default delimiter is set to comma
        public static void writeCSV(DataGridView gridIn, string outputFile)
        {
            //test to see if there is data to export
            if (gridIn.RowCount > 0)
            {
                // Writes the header texts, then one line per row. Nothing is written and no file
                // is created when the grid has no rows, and an existing file is overwritten.
                string value = "";
                DataGridViewRow dr = new DataGridViewRow();
                StreamWriter swOut = new StreamWriter(outputFile);

                //write header rows to csv

                for (int i = 0; i <= gridIn.Columns.Count - 1; i++)
                {
                    if (i > 0)
                    {
                        swOut.Write(",");
                    }
                    swOut.Write(gridIn.Columns[i].HeaderText);
                }

                swOut.WriteLine();

                //write DataGridView rows to csv
                for (int j = 0; j <= gridIn.Rows.Count - 1; j++)
                {
                    // Rows are separated by line breaks written before each row after the first,
                    // so the file does not end with a newline. When AllowUserToAddRows is on, Rows
                    // includes the empty new-row placeholder, which is written as a line of empty
                    // fields.
                    if (j > 0)
                    {
                        swOut.WriteLine();
                    }

                    dr = gridIn.Rows[j];

                    for (int i = 0; i <= gridIn.Columns.Count - 1; i++)
                    {
                        if (i > 0)
                        {
                            swOut.Write(",");
                        }

                        // Convert.ToString turns a null cell value into "". Commas and line breaks
                        // are replaced by spaces instead of being quoted, so each value stays a
                        // single field on a single line.
                        value = Convert.ToString(dr.Cells[i].Value);

                        //replace comma's with spaces
                        value = value.Replace(',', ' ');
                        //replace embedded newlines with spaces
                        value = value.Replace(Environment.NewLine, " ");

                        swOut.Write(value);
                    }
                }
                swOut.Close();
            }
        }

        public static string toBitStr(List<byte> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in list)
            {
                // Writes each byte as 8 bits with the least significant bit first: 0x01 gives
                // "10000000" and 0x06 gives "01100000".
                char[] ss = Convert.ToString(b, 2).PadLeft(8, '0').ToCharArray();
                Array.Reverse(ss);
                sb.Append(ss);
            }
            return sb.ToString();
        }
        public static string toASCII(byte[] data)
        {
            List<byte> list = new List<byte>();
            foreach (byte b in data)
            {
                // Keeps only bytes strictly between 0x20 and 0x7E, so space and '~' are dropped
                // along with control characters, and nothing is put in their place: "A B~" gives
                // "AB".
                if (b > 0x20 && b < 0x7E)
                {
                    list.Add(b);
                }
            }
            return Encoding.ASCII.GetString(list.ToArray());
        }

        public static bool isSame(byte[] a, byte[] b)
        {
            // Two nulls count as equal, and one null against a non-null does not. Otherwise the
            // arrays must match in length and in every byte.
            if (a == null && b == null)
                return true;
            if (a == null) return false;
            if (b == null) return false;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i]) return false;
            }
            return true;
        }

        public static bool isSame(List<byte> list1, List<byte> list2)
        {
            // Same rules as the array overload, applied to lists.
            if (list1 == null && list2 == null)
                return true;
            if (list1 == null) return false;
            if (list2 == null) return false;
            if (list1.Count != list2.Count) return false;
            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i] != list2[i]) return false;
            }
            return true;
        }

        public static Dictionary<string, string> readINI(string fn)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // A missing file gives an empty map rather than an exception.
            if (!File.Exists(fn))
            {
                return dic;
            }
            string[] ss = File.ReadAllLines(fn);

            foreach (string line in ss)
            {
                // Splits at the first '=' only, and only the value is trimmed, so "port =COM3"
                // gives the key "port " (with its space) and the value "COM3". Section headers and
                // lines without '=' are ignored, and a repeated key keeps its last value.
                int i = line.IndexOf("=");
                if (i != -1)
                {
                    string key = line.Substring(0, i);
                    string val = line.Substring(i + 1).Trim();

                    dic[key] = val;
                }
            }

            return dic;

        }

        public static byte[] fromStr(string str)
        {
            try
            {
                // Removes spaces, dashes, colons, line breaks, tabs and every "0x", so "0x12 0x34"
                // and "12-34" both give [0x12,0x34].
                str = str.Replace(" ", "");
                str = str.Replace("-", "");
                str = str.Replace(":", "");
                str = str.Replace("\r", "");
                str = str.Replace("\n", "");
                str = str.Replace("\t", "");
                str = str.ToLower().Replace("0x", "");
                // Pairs of hex digits become bytes, so an odd digit count is rejected up front. A
                // non-hex pair throws FormatException from Convert.ToByte.
                if (str.Length % 2 != 0)
                {
                    throw new Exception("Data Error, Length=" + str.Length);
                }
                List<byte> list = new List<byte>();
                for (int i = 0; i < str.Length; i += 2)
                {
                    string ss = str.Substring(i, 2);
                    list.Add(Convert.ToByte(ss, 16));
                }
                return list.ToArray();
            }
            catch (Exception e)
            {
                throw e;
            }
        }




        public static string getSingleChildText(System.Xml.XmlElement xe, string tag_name)
        {
            // GetElementsByTagName searches every descendant, not only direct children, in
            // document order. The first match's InnerText is returned, and "" when there is none.
            System.Xml.XmlNodeList children = xe.GetElementsByTagName(tag_name);
            if (children.Count == 0)
            {
                return "";
            }

            if (children[0] is System.Xml.XmlElement)
            {
                return ((System.Xml.XmlElement)children[0]).InnerText;
            }

            return "";
        }

        public static List<System.Xml.XmlElement> getChildren(System.Xml.XmlElement xe, string tag_name)
        {
            List<System.Xml.XmlElement> list = new List<System.Xml.XmlElement>();


            // Unlike getSingleChild, this looks only at direct children, and it compares the full
            // Name, including any prefix.
            foreach (System.Xml.XmlNode xn1 in xe.ChildNodes)
            {
                if (xn1 is System.Xml.XmlElement && ((System.Xml.XmlElement)xn1).Name.Equals(tag_name))
                {
                    list.Add((System.Xml.XmlElement)xn1);
                }
            }
            return list;

        }

        public static string getSingleChildAttr(System.Xml.XmlElement xe, string tag_name, string attr_name)
        {
            // Returns "" both when the element is missing and, through GetAttribute, when the
            // attribute is missing.
            System.Xml.XmlElement e = getSingleChild(xe, tag_name);
            if (e == null)
            {
                return "";
            }
            return e.GetAttribute(attr_name);
        }

        public static System.Xml.XmlElement getSingleChild(System.Xml.XmlElement xe, string tag_name)
        {
            // Searches every descendant, like getSingleChildText, and returns null instead of ""
            // when nothing matches.
            System.Xml.XmlNodeList children = xe.GetElementsByTagName(tag_name);
            if (children.Count == 0)
            {
                return null;
            }

            if (children[0] is System.Xml.XmlElement)
            {
                return (System.Xml.XmlElement)children[0];
            }

            return null;
        }



        public static byte[] get6bytesFromUInt64(UInt64 i)
        {
            // Keeps the low six bytes of the little-endian layout and drops the top two:
            // 0x112233445566 gives [66,55,44,33,22,11].
            byte[] buf = BitConverter.GetBytes(i);
            byte[] buf2 = new byte[6];
            Array.Copy(buf, buf2, buf2.Length);
            return buf2;
        }

        public static UInt64 toUInt64From6bytes(byte[] b)
        {
            if (b == null || b.Length != 6)
            {
                throw new Exception("not_6bytes");
            }

            // Inverse of get6bytesFromUInt64: two zero high bytes are appended before conversion.
            // Any length other than six throws.
            byte[] b8 = new byte[8];
            Array.Copy(b, b8, b.Length);
            return BitConverter.ToUInt64(b8, 0);
        }
        public static byte[] get3bytesFromUInt32(UInt32 i)
        {
            // Keeps the low three bytes of the little-endian layout; the top byte is dropped.
            byte[] b3 = BitConverter.GetBytes(i);
            byte[] b = new byte[3];
            Array.Copy(b3, b, b.Length);
            return b;
        }

        public static UInt32 toUInt32From3bytes(byte[] b)
        {
            if (b == null || b.Length != 3)
            {
                throw new Exception("not_3bytes");
            }
            // Builds the value from explicit shifts, so the result does not depend on machine byte
            // order: [0x56,0x34,0x12] gives 0x123456.
            return (UInt32)((b[2] << 16) + (b[1] << 8) + (b[0]));
        }


        public static void loadPort2ComboBox(ComboBox cb, string pid)
        {
            // Looks up the ports for pid through WMI, then fills the box with them.
            List<string> coms = getFTDIPort(pid);
            loadPort2ComboBox(cb, pid, coms);

        }

        public static void loadPort2ComboBox(ComboBox cb, string pid, List<string> listPort)
        {
            try
            {
                // Whatever fails in between, finally restores the parent's default cursor;
                // cb.Parent must be set.
                cb.Parent.Cursor = Cursors.WaitCursor;
                // The handler is removed before Items.Clear and the adds, so rebuilding the list
                // does not re-enter the Refresh handler. Removing it first also keeps repeated
                // reloads from subscribing it twice.
                cb.SelectedIndexChanged -= new EventHandler(comboBoxComPort_SelectedIndexChanged_FTDI);
                // Tag keeps pid so the Refresh handler can run the same query again.
                cb.Tag = pid;
                cb.SuspendLayout();
                cb.Items.Clear();
                foreach (string s in listPort)
                {
                    cb.Items.Add(s);
                }
                // "Refresh" is always the last item; choosing it reloads the list.
                cb.Items.Add("Refresh");
                cb.ResumeLayout(true);
                cb.SelectedIndexChanged += new EventHandler(comboBoxComPort_SelectedIndexChanged_FTDI);

            }
            finally
            {
                cb.Parent.Cursor = Cursors.Default;
            }
        }

        private static void comboBoxComPort_SelectedIndexChanged_FTDI(object sender, EventArgs e)
        {
            if (!(sender is ComboBox)) return;
            ComboBox cb = (ComboBox)sender;
            // Every selection other than "Refresh" is ignored here; Refresh reloads using the pid
            // stored in Tag.
            if (!cb.SelectedItem.ToString().Equals("Refresh")) return;

            loadPort2ComboBox(cb, cb.Tag.ToString());

        }
        //0403：FTDI
        //PR63:TRI
        public static List<string> getFTDIPort(string ppid)
        {
            //PID_04
            // 获得串口名字
            ManagementClass mcPnPEntity = new ManagementClass("Win32_PnPEntity");
            // Enumerates Win32_PnPEntity through WMI. It keeps devices whose PNPDeviceID contains
            // ppid as a case-sensitive substring and whose Name mentions "COM", and takes the text
            // inside the last parentheses: "USB Serial Port (COM7)" gives "COM7". Results keep WMI
            // order and are not sorted.
            ManagementObjectCollection manObjReturn = mcPnPEntity.GetInstances();
            List<string> list = new List<string>();
            // 枚举所有物理接口的信息
            foreach (ManagementObject mo in manObjReturn)
            {
                if (mo.GetPropertyValue("PNPDeviceID") != null && mo.GetPropertyValue("PNPDeviceID").ToString().IndexOf(ppid) != -1
                    && mo.GetPropertyValue("Name") != null)
                {
                    string s = mo.GetPropertyValue("Name").ToString();
                    // Requiring ')' after the last '(' keeps the Substring length from going
                    // negative.
                    if (s.ToUpper().IndexOf("COM") != -1 && s.LastIndexOf("(") != -1 && s.LastIndexOf(")") > s.LastIndexOf("("))
                    {
                        int i = s.LastIndexOf("(") + 1;
                        int j = s.LastIndexOf(")") - i;
                        string pn = s.Substring(i, j);
                        list.Add(pn);
                    }
                }
            }

            return list;

        }

        public static void loadPort2ComboBox(ComboBox cb)
        {
            try
            {
                // Same rebuild pattern as the pid overload, using every serial port from
                // getPortSorted; it stores nothing in Tag.
                cb.Parent.Cursor = Cursors.WaitCursor;
                cb.SelectedIndexChanged -= new EventHandler(comboBoxComPort_SelectedIndexChanged);
                List<String> ports = getPortSorted();
                cb.SuspendLayout();
                cb.Items.Clear();
                foreach (string s in ports)
                {
                    cb.Items.Add(s);
                }
                cb.Items.Add("Refresh");
                cb.ResumeLayout(true);
                cb.SelectedIndexChanged += new EventHandler(comboBoxComPort_SelectedIndexChanged);

            }
            finally
            {
                cb.Parent.Cursor = Cursors.Default;
            }
        }

        private static void comboBoxComPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!(sender is ComboBox)) return;
            ComboBox cb = (ComboBox)sender;
            // Only "Refresh" triggers a reload, and that reload lists all ports again.
            if (!cb.SelectedItem.ToString().Equals("Refresh")) return;

            loadPort2ComboBox(cb);

        }

        public static List<string> getPortSorted()
        {
            // Keying by port number drops names that are not COM followed by digits and collapses
            // duplicates.
            Dictionary<int, string> dic = new Dictionary<int, string>();
            foreach (string s in System.IO.Ports.SerialPort.GetPortNames())
            {
                if (s.StartsWith("COM"))
                {
                    int i = -1;
                    if (int.TryParse(s.Substring("COM".Length), out i))
                    {
                        dic[i] = s;
                    }
                }
            }
            List<int> keys = dic.Keys.ToList();
            // Sorts numerically, so COM3, COM9 and COM10 come out in that order instead of the
            // text order COM10, COM3, COM9.
            keys.Sort();
            List<string> ret = new List<string>();

            foreach (int i in keys)
            {
                ret.Add(dic[i]);
            }

            return ret;
        }

    }
}
