/*
 * Static helpers shared across the program. They parse delimited text into dictionaries, lists and
 * numbers, where a hex form is recognised by the AwakeSingleton(0x13D6) prefix. They read, decode
 * and slice audio data whose header TokenResolver parses and writes, and they split, pad, reverse
 * and compare byte buffers. They also chain GZip compression with PredicateSerializerReader
 * transforms, format bytes as hex or decimal text, read XML elements, export a DataGridView as
 * delimited text, and fill combo boxes with COM port names. Apart from the constructor, every
 * member is static and keeps no state between calls; the combo-box helpers detach their selection
 * handler, refill the items and reattach it, and that handler calls the refill again when the
 * trailing extra item is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Windows.Forms;
using LantaDex.Readers;

using System.Management;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Mappers;

namespace WeldaRex.Services
{
    /// <summary>
    /// 定義クラス
    /// </summary>
    public class PrototypeObserverService
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrototypeObserverService()
        {
            // Runs each time an instance is created; every other member is static, so code that
            // only calls the helpers never reaches this call.
            InvocationVisitorResolver.PopFilter();
        }

        
        /// <summary>
        /// 定義文字列から辞書を作成
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        public static Dictionary<string, string> PushSerializer(string def)
        {
            Dictionary<string, string> _ret = new Dictionary<string, string>();

            // Entries are split on ';' and each entry on '='. An entry with no '=' or with more
            // than one gives a part count other than 2 and is skipped, so "a=b=c" is dropped; an
            // empty string gives one empty entry, which is skipped too. def must not be null.
            string[] _parts = def.Split(new char[] { ';' });
            foreach (string _item in _parts)
            {
                string[] _info = _item.Split(new char[] { '=' });
                if (_info.Length != 0x2) continue;

                _info[0] = _info[0].Trim();
                _info[1] = _info[1].Trim();
                // The map is built inverted: the trimmed text after '=' becomes the key and the
                // text before it the value, so "Name = 3" stores key "3" with value "Name". A
                // right-hand side that repeats overwrites the earlier entry, so the last one wins.
                _ret[_info[1]] = _info[0];
            }

            return _ret;

        }

        /// <summary>
        /// ドット区切り文字列からUInt64型を作成
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        public static UInt64 InstantiateSerializer(string reference)
        {
            // Parts are walked from last to first and written to bytes 0 upward, so the rightmost
            // part becomes the lowest byte: "1.2.3" fills {3,2,1,0,0,0,0,0}, which BitConverter
            // reads as 0x010203 on a little-endian machine. Missing bytes stay zero, and if there
            // are more than eight parts the leftmost extra ones are ignored.
            string[] _parts = reference.Split(new char[] { '.' });
            byte[] _data = new byte[0x8];

            for (int _inx = _parts.Length - 1, _tar = 0; _inx >= 0 && _tar < _data.Length; _inx--, _tar++)
            {
                // Convert.ToByte throws for a part outside 0–255, for non-numeric text, and for an
                // empty part such as the one between the dots in "1..2".
                _data[_tar] = Convert.ToByte(_parts[_inx]);
            }

            return BitConverter.ToUInt64(_data, 0);

        }

        /// <summary>
        /// ファイルの内容を取得
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string[] TestSerializer(string item)
        {
            string[] _ret = new string[] { };

            // FileShare.ReadWrite allows the file to be opened even while another process holds it
            // open for reading or writing.
            using (FileStream _reader = new FileStream(item, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
            {
                // StreamReader detects a byte-order mark and otherwise decodes as UTF-8.
                StreamReader _bin = new StreamReader(_reader);
                string _line = null;
                List<string> _list = new List<string>();
                while ((_line = _bin.ReadLine()) != null)
                {
                    // Lines that are empty or contain only whitespace are dropped, but kept lines
                    // are stored untrimmed, so their leading and trailing spaces survive.
                    if (_line.Trim().Length > 0x0) _list.Add(_line);
                }

                _ret = _list.ToArray();
            }

            return _ret;
        }

        /// <summary>
        /// 指定サイズまでバイト配列を拡張
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public static byte[] FlushSerializer(byte[] spec, int ivk)
        {
            // When the array is already long enough, the same instance is returned rather than a
            // copy, and a longer array is not truncated; callers that modify the result then
            // modify their input.
            if (spec.Length >= ivk) return spec;

            // The added tail is zero-filled because new byte arrays start at zero: {1,2} with ivk
            // 4 gives {1,2,0,0}.
            byte[] _ret = new byte[ivk];

            Array.Copy(spec, _ret, spec.Length);

            return _ret;
        }

        /// <summary>
        /// ２の乗数であるかを判定
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public static bool ReadSerializer(double last)
        {
            // Takes the base-2 logarithm and checks that it equals its own ceiling, meaning it is
            // a whole number. 8 gives 3.0, so the result is true; 6 gives about 2.585, so false; 1
            // gives 0, so true. Fractions such as 0.5 (log -1) also return true, and negative
            // input gives NaN, which is never equal, so false.
            double _log = Math.Log(last, 0x2);
            double _ceil = Math.Ceiling(_log);

            return (_log == _ceil);
        }

        /// <summary>
        /// 文字列を分割
        /// </summary>
        /// <param name="first"></param>
        /// <returns></returns>
        public static string[] StartSerializer(string first)
        {
            List<string> _ret = new List<string>();

            // Splits on comma, space and tab and then drops empty pieces, so "a, b\tc" yields
            // {"a","b","c"} with no empty entries between adjacent separators.
            string[] _parts = first.Split(new char[] { ',', ' ', '\t' });
            for (int _inx = 0x0; _inx < _parts.Length; _inx++)
            {
                string _val = _parts[_inx].Trim();
                if (_val.Length > 0x0) _ret.Add(_val);
            }

            return _ret.ToArray();
        }

        /// <summary>
        /// Turns each non-blank line of the form "x,y" into a two-element array {x, y}, with blank
        /// lines skipped.
        /// </summary>
        public static List<double[]> EnableSerializer(string[] asset)
        {
            List<double[]> _ret = new List<double[]>();

            foreach (string _item in asset)
            {
                if (_item.Trim().Length == 0x0) continue;

                string[] _info = _item.Trim().Split(new char[] { ',' });

                double _left = Convert.ToDouble(_info[0].Trim());
                double _right = Convert.ToDouble(_info[1].Trim());

                double[] _d = new double[] { _left, _right };
                _ret.Add(_d);
            }

            return _ret;
        }

        /// <summary>
        /// Builds a key/value map from lines split at the first occurrence of the
        /// AwakeSingleton(5332) string. Lines without it are skipped, both sides are trimmed, and a
        /// repeated key keeps the last value.
        /// </summary>
        public static Dictionary<string, string> InterruptSerializer(string[] value)
        {
            Dictionary<string, string> _ret = new Dictionary<string, string>();

            foreach (string _line in value)
            {
                int _ptr = _line.IndexOf(AnnotationAdvisorRule.AwakeSingleton(5332));
                if (_ptr == -1) continue;

                string _left = _line.Substring(0, _ptr).Trim();
                // The value starts exactly one character after the match index, so the split works
                // on a one-character separator.
                string _right = _line.Substring(_ptr + 0x1).Trim();

                // At most one trailing occurrence is removed, and the Length - 1 cut removes
                // exactly one character.
                if (_right.EndsWith(AnnotationAdvisorRule.AwakeSingleton(41910)))
                    _right = _right.Substring(0x0, _right.Length - 1);

                _ret[_left] = _right;
            }

            return _ret;
        }

        public static List<int> CheckSerializer(string reference)
        {
            // Reads the whole file into memory and passes it to CalculateSerializer; errors from
            // File.ReadAllBytes propagate to the caller.
            byte[] _aud = File.ReadAllBytes(reference);

            return CalculateSerializer(_aud);
        }

        /// <summary>
        /// 音声のバイトデータからList<int>リストを取得
        /// </summary>
        /// <param name="setup"></param>
        /// <returns></returns>
        public static List<int> CalculateSerializer(byte[] setup)
        {
            BinaryReader _reader = new BinaryReader(new MemoryStream(setup));
            // TokenResolver.DeleteDatabase consumes the header from this reader and leaves the
            // reader positioned at the sample data; _format._TaskResolver is then used as that
            // data's byte count.
            TokenResolver _format = TokenResolver.DeleteDatabase(_reader);

            // If the stream ends early, ReadBytes returns fewer bytes instead of throwing, so a
            // truncated buffer simply gives fewer samples.
            byte[] _samData = _reader.ReadBytes((int)_format._TaskResolver);

            _reader = new BinaryReader(new MemoryStream(_samData));

            List<int> _samples = new List<int>();

            // Every sample is read as a little-endian Int16 no matter what width the header gives;
            // InsertSerializer is the variant that looks at mapperResolver. An odd byte count
            // makes the last ReadInt16 throw EndOfStreamException.
            while (_reader.BaseStream.Position < _reader.BaseStream.Length)
            {
                _samples.Add(_reader.ReadInt16());
            }

            return _samples;

        }

        /// <summary>
        /// 音声のバイトデータからサンプルを読み込む
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static TokenResolver InsertSerializer(byte[] config)
        {
            BinaryReader _reader = new BinaryReader(new MemoryStream(config));
            // Same header parse as CalculateSerializer: afterwards the reader sits at the sample
            // bytes, whose length is _TaskResolver.
            TokenResolver _format = TokenResolver.DeleteDatabase(_reader);

            byte[] _samData = _reader.ReadBytes((int)_format._TaskResolver);

            // m_ProcResolver is set to the data byte count divided by _RequestResolver; for 88200
            // bytes and 44100 the result is 2.0. When the divisor is zero the division is skipped
            // and the field keeps whatever the header parse gave it.
            if (_format._RequestResolver != 0)
            {
                _format.m_ProcResolver = (double)_format._TaskResolver / (double)_format._RequestResolver;
            }

            _reader = new BinaryReader(new MemoryStream(_samData));

            List<int> _samples = new List<int>();

            while (_reader.BaseStream.Position < _reader.BaseStream.Length)
            {
                // mapperResolver chooses the width of each sample as 8, 16, 24 or 32. Any other
                // value throws, with the AwakeSingleton(41916) text followed by that value.
                if (_format.mapperResolver == 16)
                {
                    _samples.Add(_reader.ReadInt16());
                }
                else if (_format.mapperResolver == 8)
                {
                    // Single bytes are read as signed, so 0xFF becomes -1 and 0x80 becomes -128.
                    _samples.Add((sbyte)_reader.ReadSByte());
                }
                else if (_format.mapperResolver == 32)
                {
                    _samples.Add(_reader.ReadInt32());
                }
                else if (_format.mapperResolver == 24)
                {
                    // If fewer than three bytes remain, ReadBytes returns a short array and the
                    // indexing below throws IndexOutOfRangeException.
                    byte[] _smp = _reader.ReadBytes(3);
                    // The three little-endian bytes are combined with the top byte cast to sbyte,
                    // so its sign carries into bits 24–31. {0x00,0x00,0x80} gives -128 << 16 =
                    // -8388608, and {0xFF,0xFF,0x7F} gives 0x7FFFFF = 8388607.
                    int _val = (int)(_smp[0]
                        | (_smp[1] << 8)
                        | (((sbyte)_smp[2]) << 16));
                    _samples.Add(_val);
                }
                else
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(41916) + _format.mapperResolver.ToString());
                }
            }

            // The decoded samples are stored on the same TokenResolver that holds the header, so
            // the caller receives format and samples in one object.
            _format._DefinitionResolver = _samples;

            return _format;

        }

        /// <summary>
        /// 指定時間の波形を抽出
        /// </summary>
        /// <param name="spec"></param>
        /// <param name="visitor"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static byte[] ViewSerializer(byte[] spec, double visitor, double state)
        {
            BinaryReader _reader = new BinaryReader(new MemoryStream(spec));
            // The header is parsed first so the reader is positioned at the data; the data length
            // and the width used for slicing both come from this header.
            TokenResolver _format = TokenResolver.DeleteDatabase(_reader);

            byte[] _samData = _reader.ReadBytes((int)_format._TaskResolver);

            // _max is the data length in the units of visitor and state: data bytes divided by
            // _RequestResolver.
            double _max = (double)_format._TaskResolver / (double)_format._RequestResolver;

            // The end is clamped to the data length and the start to zero. The start is not
            // clamped from above, so a start past the end gives a length of zero or less, and the
            // AwakeSingleton(41972) exception is thrown.
            if (state > _max) state = _max;
            if (visitor < 0) visitor = 0;

            // Positions are byte offsets. With _RequestResolver 44100, a start of 1.0 and an end
            // of 1.5 give offsets 44100 and 66150, so the slice is 22050 bytes; the int casts
            // truncate fractional offsets.
            int _startPos = (int)(visitor * _format._RequestResolver);
            int _endPos = (int)(state * _format._RequestResolver);

            int _length = _endPos - _startPos;

            if (_length <= 0) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(41972));

            List<byte> _samData2 = new List<byte>();
            // The data is copied into a List<byte> so that GetRange can take the slice; GetRange
            // throws if start plus length runs past the data.
            _samData2.AddRange(_samData);

            byte[] _copyData = _samData2.GetRange(_startPos, _length).ToArray();
            // Bytes per sample are mapperResolver / 8, so 16 gives 2 and 24 gives 3. The sample
            // count passed on is the slice length divided by this.
            int _bytePerSpl = _format.mapperResolver / 8;

            MemoryStream _writer = new MemoryStream();

            // LoginDatabase first writes a new header into the output stream, using the literal
            // arguments false and 1, the source's mapperResolver and m_AlgoResolver, and the
            // computed sample count. The raw slice is then written directly after that header.
            TokenResolver.LoginDatabase(_writer, false, 0x1, _format.mapperResolver, (int)_format.m_AlgoResolver, _copyData.Length / _bytePerSpl);
            _writer.Write(_copyData, 0x0, _copyData.Length);

            return _writer.ToArray();

        }

        /// <summary>
        /// フォームの表示
        /// </summary>
        /// <param name="key"></param>
        public static void SearchSerializer(Form key)
        {
            // Turning TopLevel off lets the form sit inside another control. Dock Fill stretches
            // it over that parent, and with the border removed it appears as part of the host.
            // Nothing here adds the form to a parent's Controls; the caller does that.
            key.BringToFront();
            key.Dock = DockStyle.Fill;
            key.TopLevel = false;
            key.FormBorderStyle = FormBorderStyle.None;
            key.Visible = true;
        }

        /// <summary>
        /// コマンド群の分割
        /// </summary>
        /// <param name="first"></param>
        /// <param name="blockSizes"></param>
        /// <param name="ignorerole"></param>
        /// <returns></returns>
        public static List<List<byte>> CompareSerializer(byte[] first, int[] blockSizes, bool ignorerole = false)
        {
            List<List<byte>> _ret = new List<List<byte>>();
            List<byte> _src = new List<byte>();
            _src.AddRange(first);

            // The last entry of blockSizes is the size used for the leftover tail, both as the
            // threshold below and as the padding target. An empty array throws here.
            int _max = blockSizes[blockSizes.Length - 1];

            // Example with blockSizes {16,8,4} and 27 bytes: 16 is cut (11 left), then 8 (3 left).
            // Because 3 is below 4, those bytes become a final block, padded to 4 when ignorerole
            // is true. Empty input gives an empty result.
            while (_src.Count > 0)
            {
                // Sizes are tried in array order, and the first one not larger than the remaining
                // byte count is cut off, so with a descending array each round takes the largest
                // block that fits. With {4,8} and 10 bytes the result is instead 4 followed by a
                // 6-byte tail.
                foreach (int _blen in blockSizes)
                {
                    if (_src.Count >= _blen)
                    {
                        _ret.Add(_src.GetRange(0x0, _blen));
                        _src.RemoveRange(0x0, _blen);
                        break;
                    }
                }

                if (_src.Count == 0x0) break;

                // Once fewer bytes remain than the last block size, they all go into one final
                // block and the source is emptied, which ends the loop.
                if (_src.Count < _max)
                {
                    List<byte> _copyComm = new List<byte>();
                    _copyComm.AddRange(_src);
                    _src.Clear();

                    if (ignorerole == true)
                    {
                        // Padding uses 0xFF and only fills up to the last block size; when the
                        // tail is already that long, nothing is added.
                        int _temp = _max - _copyComm.Count;
                        if (_temp > 0)
                        {
                            for (int _inx = 0x0; _inx < _temp; _inx++) _copyComm.Add(0xFF);
                        }
                    }

                    _ret.Add(_copyComm);
                }
            }

            return _ret;
        }

        /// <summary>
        /// ROMデータをPCM用に変換
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ord_ID"></param>
        /// <param name="overrideutil"></param>
        /// <returns></returns>
        public static List<List<byte>> ChangeSerializer(byte[] value, int ord_ID, bool overrideutil = false)
        {
            List<List<byte>> _ret = new List<List<byte>>();

            List<byte> _buf = new List<byte>();

            foreach (byte _v in value)
            {
                _buf.Add(_v);

                // Bytes are grouped into consecutive chunks of ord_ID: 10 bytes with ord_ID 4 give
                // chunks of 4, 4 and 2. A value of 1 or less puts every byte in its own chunk.
                if (_buf.Count >= ord_ID)
                {
                    _ret.Add(_buf);
                    _buf = new List<byte>();
                }
            }

            if (_buf.Count > 0)
            {
                // The short tail is added to the result before padding. Because the result holds
                // the same list object, the 0xFF bytes appended afterwards still appear in the
                // returned chunk, so the 2-byte tail above becomes 4 bytes when overrideutil is
                // true.
                _ret.Add(_buf);

                if (overrideutil == true)
                {
                    int _cnt = ord_ID - _buf.Count;
                    if (_cnt > 0)
                    {
                        for (int _inx = 0x0; _inx < _cnt; _inx++) _buf.Add(0xFF);
                    }
                }
            }

            return _ret;
        }

        /// <summary>
        /// 無印魔界村のコマンドから文字列を取得
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        public static string PublishSerializer(byte[] def)
        {
            // Returns an empty string for null or empty input and whenever no matching record is
            // found.
            if (def == null || def.Length == 0x0) return "";

            using (var _reader = new MemoryStream(def))
            {
                BinaryReader _byte = new BinaryReader(_reader);

                // The bytes are read as records: a length byte followed by that many bytes, the
                // first of which is a command byte. For example, {3, 0x08, 'A', 'B'} has length 3,
                // command 8 and payload "AB".
                while (_byte.BaseStream.Position < _byte.BaseStream.Length)
                {
                    byte _len = _byte.ReadByte();

                    // A zero length byte is skipped, and the scan goes on with the next byte.
                    if (_len == 0x0) continue;

                    if (_byte.BaseStream.Position == _byte.BaseStream.Length) break;

                    byte _cmd = _byte.ReadByte();
                    // _len - 1 payload bytes follow the command; at the end of the stream
                    // ReadBytes returns fewer bytes instead of throwing.
                    byte[] _dat = _byte.ReadBytes((_len - 0x1));


                    // Only the first record whose command is 8 or 9 is used; its payload is
                    // decoded as UTF-8 and returned at once, so later records are never read.
                    if (_cmd == 0x8 || _cmd == 0x9)
                    {
                        return Encoding.UTF8.GetString(_dat);
                    }

                    if (_byte.BaseStream.Position == _byte.BaseStream.Length) break;
                }
            }

            return "";

        }

        /// <summary>
        /// 文字列から対象語句があるかを判定
        /// </summary>
        /// <param name="item"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool ReflectSerializer(string item, string result)
        {
            // A null or blank filter matches everything, so an empty search lets every item
            // through.
            if (result == null) return true;

            result = result.Trim().ToLower();
            if (result.Length == 0x0) return true;
            // Both strings are lowercased, so the match ignores case; item must not be null.
            item = item.ToLower();

            // An empty item never matches a non-empty filter.
            if (item.Length == 0x0) return false;

            // The filter is split on space, comma or tab, and every word must occur somewhere in
            // the item. "foo bar" matches "Bar of foo" but not "foo only", and because this is a
            // substring test, "ab" also matches "cab".
            string[] _parts = result.Split(new char[] { ' ', ',', '\t' });
            bool _isExist = true;

            foreach (string _nm in _parts)
            {
                if (_nm.Trim().Length == 0x0) continue;

                if (item.IndexOf(_nm) == -1)
                {
                    _isExist = false;
                    break;
                }
            }

            return _isExist;
        }

        /// <summary>
        /// リストデータをスペース区切り文字列に変換
        /// </summary>
        /// <param name="ident"></param>
        /// <returns></returns>
        public static string UpdateSerializer(double[] ident)
        {
            List<double> _lis = new List<double>();
            // The array is copied into a list only so that DestroySerializer's joining can be
            // reused.
            _lis.AddRange(ident);

            return DestroySerializer(_lis);
        }

        /// <summary>
        /// リストデータをスペース区切り文字列に変換
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string DestroySerializer(List<double> value)
        {
            StringBuilder _ret = new StringBuilder();

            foreach (double _blen in value)
            {
                // The AwakeSingleton(5332) string goes between values but not before the first
                // one, and an empty list gives an empty string.
                if (_ret.Length > 0) _ret.Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                // StringBuilder.Append(double) formats with the current culture, so the decimal
                // mark can differ from one machine to another.
                _ret.Append(_blen);
            }

            return _ret.ToString();
        }

        /// <summary>
        /// リストデータをスペース区切り文字列に変換
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public static string CallSerializer(List<int> last)
        {
            StringBuilder _ret = new StringBuilder();

            foreach (int _blen in last)
            {
                // Same joining as DestroySerializer, applied to int values.
                if (_ret.Length > 0) _ret.Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                _ret.Append(_blen);
            }

            return _ret.ToString();
        }

        /// <summary>
        /// リストデータをスペース区切り文字列に変換
        /// </summary>
        /// <param name="init"></param>
        /// <returns></returns>
        public static string VisitSerializer(List<uint> init)
        {
            StringBuilder _ret = new StringBuilder();

            foreach (uint _blen in init)
            {
                // Same joining as DestroySerializer, applied to uint values.
                if (_ret.Length > 0) _ret.Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                _ret.Append(_blen);
            }

            return _ret.ToString();
        }

        /// <summary>
        /// リストデータをスペース区切り文字列に変換
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string NewSerializer(List<string> value)
        {
            StringBuilder _ret = new StringBuilder();

            foreach (string _blen in value)
            {
                // The separator test looks at the builder's length, so an empty first string means
                // no separator is written before the second one: {"", "a"} gives "a".
                if (_ret.Length > 0) _ret.Append(AnnotationAdvisorRule.AwakeSingleton(5332));
                _ret.Append(_blen);
            }

            return _ret.ToString();
        }

        /// <summary>
        /// 辞書のキーと値を入れ替え
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static Dictionary<string, byte> PostSerializer(Dictionary<byte, string> config)
        {
            Dictionary<string, byte> _ret = new Dictionary<string, byte>();
            if (config == null) return _ret;

            foreach (KeyValuePair<byte, string> _item in config)
            {
                // Keys and values swap places. If two bytes share a string, the one enumerated
                // last wins, and a null value throws because it cannot be a key.
                _ret[_item.Value] = _item.Key;
            }

            return _ret;
        }

        /// <summary>
        /// 辞書のキーと値を入れ替え
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        public static Dictionary<string, ushort> RunSerializer(Dictionary<ushort, string> def)
        {
            Dictionary<string, ushort> _ret = new Dictionary<string, ushort>();
            if (def == null) return _ret;

            foreach (KeyValuePair<ushort, string> _item in def)
            {
                // Same swap as PostSerializer for ushort keys, including last-wins on duplicate
                // strings.
                _ret[_item.Value] = _item.Key;
            }

            return _ret;
        }

        /// <summary>
        /// カンマ・改行区切り文字列からリストを作成
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static List<string> SelectSerializer(string v)
        {
            List<string> _ret = new List<string>();

            if (v == null || v.Trim().Length == 0)
            {
                return _ret;
            }

            // Splits on comma and newline. A Windows line ending leaves '\r' on a piece, which the
            // Trim below removes; blank pieces are dropped and the rest are trimmed.
            string[] _items = v.Split(new char[] { ',', '\n' });

            foreach (string _item in _items)
            {
                if (_item.Trim().Length == 0x0) continue;
                _ret.Add(_item.Trim());
            }

            return _ret;
        }

        /// <summary>
        /// カンマ区切り文字列からリストを作成
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static List<double> StopSerializer(string i)
        {
            List<double> _ret = new List<double>();

            if (i == null || i.Trim().Length == 0)
            {
                return _ret;
            }

            // Splitting on comma means a number written with a comma decimal mark, such as "1,5",
            // arrives here as the two pieces 1 and 5.
            string[] _items = i.Split(new char[] { ',' });

            foreach (string _item in _items)
            {
                if (_item.Trim().Length == 0x0) continue;
                _ret.Add(Convert.ToDouble(_item));
            }

            return _ret;
        }

        /// <summary>
        /// カンマ区切り文字列からリストを作成
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        public static List<int> ConcatSerializer(string def)
        {
            List<int> _ret = new List<int>();

            if (def == null || def.Trim().Length == 0)
            {
                return _ret;
            }

            string[] _items = def.Split(new char[] { ',' });

            foreach (string _item in _items)
            {
                if (_item.Trim().Length == 0x0) continue;

                // ConnectSerializer parses each piece, so decimal entries and prefixed hex entries
                // can be mixed in one string.
                _ret.Add(ConnectSerializer(_item));
            }

            return _ret;
        }

        /// <summary>
        /// カンマ区切り文字列からリストを作成
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public static List<uint> InitSerializer(string res)
        {
            List<uint> _ret = new List<uint>();

            if (res == null || res.Trim().Length == 0)
            {
                return _ret;
            }

            string[] _items = res.Split(new char[] { ',' });

            foreach (string _item in _items)
            {
                if (_item.Trim().Length == 0x0) continue;

                // ComputeSerializer parses each piece, so decimal entries and prefixed hex entries
                // can be mixed; negative numbers throw.
                _ret.Add(ComputeSerializer(_item));
            }

            return _ret;
        }

        /// <summary>
        /// バイト配列を反転
        /// </summary>
        /// <param name="asset"></param>
        /// <returns></returns>
        public static byte[] AssetSerializer(byte[] asset)
        {
            if (asset == null) return null;

            // A reversed copy is returned and the input stays as it was: {1,2,3} gives {3,2,1}
            // while the caller's array still reads {1,2,3}.
            byte[] _ret = new byte[asset.Length];

            for (int _inx = 0x0; _inx < asset.Length; _inx++)
            {
                _ret[_inx] = asset[_inx];
            }

            Array.Reverse(_ret);

            return _ret;
        }

        /// <summary>
        /// ドット区切り文字列からバイト配列を作成
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="connection_counter"></param>
        /// <returns></returns>
        public static byte[] DefineSerializer(string instance, int connection_counter)
        {
            try
            {
                string[] _tar = instance.Split(new char[] { '.' });
                if (_tar.Length != connection_counter) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42018));

                byte[] _ret = new byte[connection_counter];

                for (int _inx = 0x0; _inx < connection_counter; _inx++)
                {
                    _ret[_inx] = Convert.ToByte(_tar[_inx]);
                }

                return _ret;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Every failure, including a count mismatch or a part outside 0–255, is printed to
                // the console and replaced by a new exception whose message is the
                // AwakeSingleton(42044) text followed by the input; the original exception type is
                // not passed on.
                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42044) + instance);
            }
        }

        /// <summary>
        /// 指定した加算データのバイト配列を作成
        /// </summary>
        /// <param name="param"></param>
        /// <param name="attr_start"></param>
        /// <param name="index_rule"></param>
        /// <returns></returns>
        public static byte[] InvokeSerializer(byte[] param, int attr_start, byte index_rule)
        {
            if (param == null) return null;
            // Null input gives null, and an array already at least attr_start long is returned as
            // the same instance without trimming.
            if (param.Length >= attr_start) return param;

            byte[] _ret = new byte[attr_start];

            // The new array is filled with index_rule first and the input is then copied over its
            // start, so only the added tail keeps the fill value: {1,2} extended to 4 with 0xFF
            // gives {1,2,0xFF,0xFF}.
            for (int _inx = 0x0; _inx < _ret.Length; _inx++) _ret[_inx] = index_rule;

            Array.Copy(param, _ret, param.Length);

            return _ret;
        }

        /// <summary>
        /// 指定した加算データのバイト配列を作成
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="position_cfg"></param>
        /// <returns></returns>
        public static byte[] LogoutSerializer(byte[] asset, int position_cfg)
        {
            // Same as InvokeSerializer with 0xFF as the fill value.
            return InvokeSerializer(asset, position_cfg, 0xFF);
        }

        /// <summary>
        /// 指定した境界のデータサイズでバイト配列を作成
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="no_pred"></param>
        /// <param name="template_low"></param>
        /// <returns></returns>
        public static byte[] CountSerializer(byte[] instance, int no_pred = 0x4, byte template_low = 0xFF)
        {
            // Only alignments of 4 and 16 are accepted; any other value throws with the
            // AwakeSingleton(42072) text.
            if (no_pred != 0x4 && no_pred != 0x10) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42072));

            int _mod = instance.Length % no_pred;

            // An array that is already aligned is returned as the same instance; otherwise it is
            // copied into a list and padded in place by CalcSerializer.
            if (_mod == 0x0) return instance;

            List<byte> _ret = new List<byte>();
            _ret.AddRange(instance);

            CalcSerializer(_ret, no_pred, template_low);

            return _ret.ToArray();
        }

        /// <summary>
        /// 指定した境界のデータサイズでバイト配列を作成
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ivk_Y"></param>
        /// <param name="field_counter"></param>
        public static void CalcSerializer(List<byte> item, int ivk_Y = 0x4, byte field_counter = 0xFF)
        {
            if (ivk_Y != 0x4 && ivk_Y != 0x10) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42072));

            // The pad count is the alignment minus the remainder: 10 bytes at alignment 4 leave a
            // remainder of 2, so two fill bytes bring the list to 12.
            int _mod = item.Count % ivk_Y;
            if (_mod > 0x0)
            {
                // The console line shows the remainder, not the number of bytes about to be added.
                Console.WriteLine(AnnotationAdvisorRule.AwakeSingleton(42106) + _mod.ToString());

                _mod = ivk_Y - _mod;

                for (int _inx = 0x0; _inx < _mod; _inx++)
                {
                    byte _add = field_counter;

                    // Bytes are appended to the caller's list, so the list itself grows; nothing
                    // is returned.
                    item.Add(_add);
                }
            }
        }

        /// <summary>
        /// 指定したキーの値を連結した文字列を返す
        /// </summary>
        /// <param name="def"></param>
        /// <param name="visitor"></param>
        /// <returns></returns>
        public static string OrderSerializer(Dictionary<string, string> def, string[] visitor)
        {
            StringBuilder _ret = new StringBuilder();

            foreach (string _item in visitor)
            {
                // Keys are visited in the order of the visitor array rather than the dictionary's
                // order, and missing keys are skipped without leaving an empty slot.
                if (def.ContainsKey(_item))
                {
                    // The separator test looks at the builder's length, so when the first value
                    // found is empty, no separator comes before the next one.
                    if (_ret.Length > 0) _ret.Append(AnnotationAdvisorRule.AwakeSingleton(5332));

                    string _tmp = def[_item];
                    // Every occurrence of the joining string inside a value is replaced by the
                    // AwakeSingleton(40502) string, so the joined text has exactly one joining
                    // string between neighbouring values.
                    if (def[_item].Contains(AnnotationAdvisorRule.AwakeSingleton(5332))) _tmp = _tmp.Replace(AnnotationAdvisorRule.AwakeSingleton(5332), AnnotationAdvisorRule.AwakeSingleton(40502));
                    _ret.Append(_tmp);
                }
            }

            return _ret.ToString();
        }

        /// <summary>
        /// キーの値を返す
        /// </summary>
        /// <param name="res"></param>
        /// <param name="reg"></param>
        /// <returns></returns>
        public static string RestartSerializer(Dictionary<string, string> res, string reg)
        {
            // A missing key gives an empty string instead of KeyNotFoundException; a null reg
            // makes ContainsKey throw ArgumentNullException.
            if (res.ContainsKey(reg))
            {
                return res[reg];
            }
            return "";
        }

        /// <summary>
        /// 文字列が16進数ならUInt64型で返す
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public static UInt64 ValidateSerializer(string task)
        {
            // The text is lowercased before the prefix test, so an uppercase prefix matches too.
            // Substring(2) then drops the first two characters and parses the rest in base 16.
            task = task.ToLower().Trim();

            if (task.StartsWith(AnnotationAdvisorRule.AwakeSingleton(0x13D6)))
            {
                return Convert.ToUInt64(task.Substring(0x2), 0x10);
            }
            else
            {
                // Without the prefix the text is parsed as decimal, so leading zeros do not switch
                // to another base; negative or overflowing values throw.
                return Convert.ToUInt64(task);
            }
        }

        /// <summary>
        /// 文字列が16進数ならInt32型で返す
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static Int32 ConnectSerializer(string info)
        {
            info = info.ToLower().Trim();

            if (info.StartsWith(AnnotationAdvisorRule.AwakeSingleton(0x13D6)))
            {
                // In base 16, Convert.ToInt32 reads a full eight-digit value as two's complement,
                // so prefixed ffffffff gives -1 rather than overflowing.
                return Convert.ToInt32(info.Substring(0x2), 0x10);
            }
            else
            {
                return Convert.ToInt32(info);
            }
        }

        /// <summary>
        /// 文字列が16進数ならUInt32型で返す
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static UInt32 ComputeSerializer(string param)
        {
            param = param.ToLower().Trim();

            if (param.StartsWith(AnnotationAdvisorRule.AwakeSingleton(0x13D6)))
            {
                // In base 16 at most eight digits fit; decimal input must be within 0–4294967295.
                return Convert.ToUInt32(param.Substring(0x2), 0x10);
            }
            else
            {
                return Convert.ToUInt32(param);
            }
        }

        /// <summary>
        /// 文字列が16進数ならUInt16型で返す
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static UInt16 FindSerializer(string key)
        {
            key = key.ToLower().Trim();

            if (key.StartsWith(AnnotationAdvisorRule.AwakeSingleton(0x13D6)))
            {
                // In base 16 at most four digits fit, so prefixed ffff gives 65535; decimal input
                // must be within 0–65535.
                return Convert.ToUInt16(key.Substring(0x2), 0x10);
            }
            else
            {
                return Convert.ToUInt16(key);
            }
        }

        /// <summary>
        /// 文字列が16進数ならlbyte型で返す
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public static byte RegisterSerializer(string spec)
        {
            spec = spec.ToLower().Trim();

            if (spec.StartsWith(AnnotationAdvisorRule.AwakeSingleton(0x13D6)))
            {
                // In base 16 at most two digits fit, so prefixed ff gives 255; decimal input must
                // be within 0–255.
                return Convert.ToByte(spec.Substring(0x2), 0x10);
            }
            else
            {
                return Convert.ToByte(spec);
            }
        }

        /// <summary>
        /// GZip解凍をするメソッド
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public static byte[] PrintSerializer(byte[] spec)
        {
            var _reader = new MemoryStream(spec);
            var _writer = new MemoryStream();

            // Decompresses one GZip stream from the input bytes; corrupt or non-GZip data throws
            // while it is being read.
            using (var _comp = new GZipStream(_reader, CompressionMode.Decompress))
            {
                SetupSerializer(_comp, _writer);
            }

            // The GZipStream wraps only the input stream, so _writer stays open and ToArray
            // returns all the decompressed bytes.
            return _writer.ToArray();
        }

        /// <summary>
        /// Streamを出力先Streamにコピー
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cust"></param>
        public static void SetupSerializer(Stream value, Stream cust)
        {
            // Copies in 32768-byte chunks until Read returns 0; a partial read just writes that
            // many bytes. Neither stream is rewound or closed here, so the source must already be
            // positioned at its data.
            var _buff = new byte[32768];
            int _byte;

            while ((_byte = value.Read(_buff, 0x0, _buff.Length)) > 0x0)
            {
                cust.Write(_buff, 0x0, _byte);
            }
        }

        /// <summary>
        /// GZip解凍をするメソッド
        /// </summary>
        /// <param name="first"></param>
        /// <returns></returns>
        public static byte[] AddSerializer(byte[] first)
        {
            // The input passes through PredicateSerializerReader.CalcRole before decompression,
            // the opposite order to CancelPublisher, which compresses first and then applies
            // LogoutRole.
            byte[] _d = PredicateSerializerReader.CalcRole(first);
            return PrintSerializer(_d);
        }

        /// <summary>
        /// GZip解凍をするメソッド
        /// </summary>
        /// <param name="setup"></param>
        /// <returns></returns>
        public static string FillSerializer(byte[] setup)
        {
            // Same pipeline as AddSerializer, with the result decoded as UTF-8 text.
            byte[] _d = PredicateSerializerReader.CalcRole(setup);
            byte[] _bin = PrintSerializer(_d);
            return Encoding.UTF8.GetString(_bin);
        }

        /// <summary>
        /// ファイルを開いてGZip解凍をするメソッド
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string RevertSerializer(String value)
        {
            if (!File.Exists(value))
            {
                string _tmp = value;
                // For a missing file, the current-directory prefix is cut from the path before it
                // goes into the exception message, so a file under the working directory is
                // reported by its relative part.
                if (_tmp.StartsWith(Environment.CurrentDirectory))
                {
                    _tmp = _tmp.Substring(Environment.CurrentDirectory.Length);
                }

                throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42124) + _tmp);
            }

            // The whole file is read, transformed by CalcRole, decompressed and decoded as UTF-8,
            // the same chain of steps PreparePublisher runs in reverse.
            byte[] _arr = File.ReadAllBytes(value);
            byte[] _d = PredicateSerializerReader.CalcRole(_arr);
            byte[] _unzip = PrintSerializer(_d);

            return Encoding.UTF8.GetString(_unzip);
        }

        /// <summary>
        /// GZip圧縮をするメソッド
        /// </summary>
        /// <param name="first"></param>
        /// <returns></returns>
        public static byte[] CancelPublisher(byte[] first)
        {
            // Compresses with SortPublisher, then applies PredicateSerializerReader.LogoutRole to
            // the compressed bytes.
            byte[] _bs = SortPublisher(first);
            return PredicateSerializerReader.LogoutRole(_bs);
        }

        /// <summary>
        /// GZip圧縮をするメソッド
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static byte[] SetPublisher(string text)
        {
            // The text is encoded as UTF-8 before compression, matching the UTF-8 decoding in
            // FillSerializer.
            byte[] _dat = Encoding.UTF8.GetBytes(text);
            byte[] _bs = SortPublisher(_dat);
            return PredicateSerializerReader.LogoutRole(_bs);
        }

        /// <summary>
        /// GZip圧縮してファイルに保存するメソッド
        /// </summary>
        /// <param name="v"></param>
        /// <param name="pol"></param>
        public static void PreparePublisher(string v, string pol)
        {
            // v is the output path and pol the text. The text goes through the same UTF-8, GZip
            // and LogoutRole chain as SetPublisher, and File.WriteAllBytes replaces any existing
            // file.
            string _d = pol;

            byte[] _dat = Encoding.UTF8.GetBytes(_d);
            byte[] _bs = SortPublisher(_dat);
            byte[] _rout = PredicateSerializerReader.LogoutRole(_bs);

            File.WriteAllBytes(v, _rout);
        }

        /// <summary>
        /// GZip圧縮をするメソッド
        /// </summary>
        /// <param name="first"></param>
        /// <returns></returns>
        public static byte[] SortPublisher(byte[] first)
        {
            var _reader = new MemoryStream(first);
            var _writer = new MemoryStream();

            // The GZipStream must be disposed before ToArray so that its final block and footer
            // are flushed into _writer; MemoryStream.ToArray still returns the data after the
            // stream has been closed.
            using (var _comp = new GZipStream(_writer, CompressionMode.Compress))
            {
                SetupSerializer(_reader, _comp);
            }

            return _writer.ToArray();
        }

        /// <summary>
        /// アドレスの先のUTF8文字列を返す
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string WritePublisher(byte[] item)
        {
            // Null gives an empty string.
            if (item == null) return "";

            List<byte> _ret = new List<byte>();

            foreach (byte _item in item)
            {
                // Decoding stops at the first zero byte, so {0x41,0x42,0,0x43} gives "AB"; with no
                // zero byte the whole array is used.
                if (_item == 0x0) break;
                _ret.Add(_item);
            }

            return Encoding.UTF8.GetString(_ret.ToArray());
        }

        /// <summary>
        /// アドレスの先のASCII文字列を返す
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static string CreatePublisher(byte[] v)
        {
            List<byte> _ret = new List<byte>();

            // Same zero-terminated read as WritePublisher, but decoded as ASCII, so bytes above
            // 0x7F become '?'; a null array throws here.
            foreach (byte _b in v)
            {
                if (_b == 0x0) break;
                _ret.Add(_b);
            }

            return Encoding.ASCII.GetString(_ret.ToArray());
        }

        /// <summary>
        /// バイト配列からState.txt等の出力用文字列を返す
        /// </summary>
        /// <param name="data"></param>
        /// <param name="secondPtr"></param>
        /// <param name="dodir"></param>
        /// <param name="position_caller2"></param>
        /// <returns></returns>
        public static string PatchPublisher(byte[] data, int secondPtr = 0x8, bool dodir = false, UInt32 position_caller2 = 0x0)
        {
            StringBuilder _ret = new StringBuilder();
            List<byte> _temp = new List<byte>();
            int _cnt = 0x0;

            // The address width is the length of the last address (data length plus the
            // position_caller2 base) written with the AwakeSingleton(2022) format, rounded up to
            // an even number of characters so every address label is padded to the same width.
            int _digit = (data.Length + position_caller2).ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).Length;
            if (_digit % 0x2 != 0x0) _digit++;

            for (int _inx = 0x0; _inx < data.Length; _inx++)
            {
                byte _b = data[_inx];
                // An address label is written only when dodir is true, at the start of each output
                // line, which is when no words have been counted yet and no byte is waiting.
                if (_cnt == 0x0 && _temp.Count == 0x0 && dodir)
                {
                    _ret.Append(AnnotationAdvisorRule.AwakeSingleton(0x13D6)
                        + ((UInt32)(_inx + position_caller2))
                        .ToString(AnnotationAdvisorRule.AwakeSingleton(2022)).PadLeft(_digit, '0'))
                        .Append(AnnotationAdvisorRule.AwakeSingleton(42162));
                }

                _temp.Add(_b);
                // Bytes are written in pairs: two bytes make one word, formatted by
                // BitConverter.ToString with the AwakeSingleton(3580) text removed and followed by
                // the AwakeSingleton(2094) string.
                if (_temp.Count == 0x2)
                {
                    _ret.Append(BitConverter.ToString(_temp.ToArray()).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), ""))
                        .Append(AnnotationAdvisorRule.AwakeSingleton(2094));
                    _cnt++;
                    _temp.Clear();
                }

                // After secondPtr words a line break is added and the counter resets, so with the
                // default of 8 each line holds 16 bytes.
                if (_cnt >= secondPtr)
                {
                    _ret.Append(Environment.NewLine);
                    _cnt = 0x0;
                }
            }

            // A final odd byte is written on its own as a one-byte word.
            if (_temp.Count > 0x0)
            {
                _ret.Append(BitConverter.ToString(_temp.ToArray()).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), ""))
                    .Append(AnnotationAdvisorRule.AwakeSingleton(2094));

            }

            return _ret.ToString();
        }

        /// <summary>
        /// UINt32型からHash文字列を返す
        /// </summary>
        /// <param name="instance_ID"></param>
        /// <returns></returns>
        public static string VerifyPublisher(UInt32 instance_ID)
        {
            byte[] _b = BitConverter.GetBytes(instance_ID);
            // The four bytes are reversed before formatting, which on a little-endian machine puts
            // the most significant byte first: 0x01020304 becomes the bytes 1, 2, 3, 4, which
            // PopPublisher then joins.
            Array.Reverse(_b);

            return PopPublisher(_b);
        }

        /// <summary>
        /// ドット区切りのバイナリ文字列をバイト配列に変換して返す
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public static byte[] CustomizePublisher(string res)
        {
            string[] _tmp = res.Split(new char[] { '.' });
            byte[] _ret = new byte[_tmp.Length];

            for (int _inx = 0x0; _inx < _tmp.Length; _inx++)
            {
                // Each dot-separated part goes through RegisterSerializer, so decimal and prefixed
                // hex parts can be mixed; order is kept and no part count is enforced.
                _ret[_inx] = RegisterSerializer(_tmp[_inx]);
            }

            return _ret;
        }

        /// <summary>
        /// バイト配列からハッシュ文字列を取得して返す
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string PopPublisher(byte[] data)
        {
            if (data == null || data.Length == 0x0) return "";

            StringBuilder _ret = new StringBuilder();

            foreach (byte _b in data)
            {
                // Bytes are written as decimal numbers separated by the AwakeSingleton(210)
                // string; null or empty input gives an empty string.
                if (_ret.Length > 0) _ret.Append(AnnotationAdvisorRule.AwakeSingleton(210));
                _ret.Append(_b);
            }

            return _ret.ToString();
        }

        /// <summary>
        /// ハッシュ文字列からバイト配列を返す
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public static byte[] DeletePublisher(string task)
        {
            byte[] _ret = RemovePublisher(task);
            // The bytes parsed by RemovePublisher are reversed, so "010203040506" becomes
            // {6,5,4,3,2,1}.
            Array.Reverse(_ret);

            // Anything other than exactly six bytes throws, and the original text appears in the
            // message.
            if (_ret.Length != 0x6) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42172) + task + AnnotationAdvisorRule.AwakeSingleton(15762));

            return _ret;
        }

        /// <summary>
        /// ハッシュ文字列からuint64を返す
        /// </summary>
        /// <param name="res"></param>
        /// <returns></returns>
        public static ulong AwakePublisher(string res)
        {
            // Four separator strings are removed, and the rest is parsed as one base-16 number.
            // More than 16 hex digits overflow, and any other leftover character throws
            // FormatException.
            res = res.Replace(AnnotationAdvisorRule.AwakeSingleton(578), "");
            res = res.Replace(AnnotationAdvisorRule.AwakeSingleton(3580), "");
            res = res.Replace(AnnotationAdvisorRule.AwakeSingleton(2094), "");
            res = res.Replace(AnnotationAdvisorRule.AwakeSingleton(40502), "");

            return Convert.ToUInt64(res, 0x10);
        }

        /// <summary>
        /// バイト配列からハッシュ文字列を返す
        /// </summary>
        /// <param name="spec"></param>
        /// <returns></returns>
        public static string LoginPublisher(byte[] spec)
        {
            if (spec == null) return "";
            if (spec.Length == 0x0) return "";

            byte[] _tmp = new byte[spec.Length];
            Array.Copy(spec, _tmp, spec.Length);
            // A reversed copy is formatted, so the caller's array is left as it is and the last
            // byte is printed first.
            Array.Reverse(_tmp);

            // The AwakeSingleton(3580) text in BitConverter.ToString's output is replaced by the
            // AwakeSingleton(578) string.
            return BitConverter.ToString(_tmp).Replace(AnnotationAdvisorRule.AwakeSingleton(3580), AnnotationAdvisorRule.AwakeSingleton(578));
        }

        /// <summary>
        /// uint28型からint32型に変換
        /// </summary>
        /// <param name="num_asset"></param>
        /// <returns></returns>
        public static int ManagePublisher(UInt32 num_asset)
        {
            // Bit 27 is the sign bit of a 28-bit value. When it is set, the low 28 bits are kept
            // and the top four bits are set, so 0x0FFFFFFF becomes -1 and 0x08000000 becomes
            // -134217728; otherwise only the low 28 bits are kept.
            if ((num_asset & 0x8000000) != 0x0)
            {
                return (int)(num_asset & 0xFFFFFFF) | unchecked((int)0xF0000000);
            }
            else
            {
                return (int)(num_asset & 0xFFFFFFF);
            }
        }

        /// <summary>
        /// uint24型からint32型に変換
        /// </summary>
        /// <param name="minvar1"></param>
        /// <returns></returns>
        public static int MapPublisher(UInt32 minvar1)
        {
            byte[] _uint = BitConverter.GetBytes(minvar1);

            // Uses the three low bytes and sign-extends from the third one: 0x00FFFFFF gives -1,
            // 0x007FFFFF gives 8388607, and the top byte is ignored. Byte 0 is the lowest byte
            // when BitConverter runs on a little-endian machine.
            return _uint[0x0] | (_uint[0x1] << 8) | (((sbyte)_uint[0x2]) << 16);
        }

        /// <summary>
        /// List<uint>をList<int>に変換
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static List<int> ForgotPublisher(List<UInt32> i)
        {
            List<int> _ret = new List<int>();

            foreach (UInt32 _uint in i)
            {
                byte[] _bar = BitConverter.GetBytes(_uint);
                // Same 24-bit sign extension as MapPublisher, applied to each element in turn.
                int _val = _bar[0x0] | (_bar[0x1] << 8) | (((sbyte)_bar[0x2]) << 16);
                _ret.Add(_val);
            }

            return _ret;
        }

        /// <summary>
        /// 文字列を改行区切りのList<List<string>>に変換
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static List<List<string>> DisablePublisher(string[] item)
        {
            List<List<string>> _ret = new List<List<string>>();

            foreach (string _line in item)
            {
                // Each line is split by GetPublisher, and lines that produce no fields are left
                // out, so result indexes may not line up with input line numbers.
                List<string> _list = GetPublisher(_line);
                if (_list.Count == 0x0) continue;
                _ret.Add(_list);
            }

            return _ret;
        }

        /// <summary>
        /// CSVの1行をList<string>に変換
        /// </summary>
        /// <param name="init"></param>
        /// <returns></returns>
        public static List<string> GetPublisher(string init)
        {
            List<string> _ret = new List<string>();
            StringBuilder _buf = new StringBuilder();

            bool _isQuoted = false;
            int _index = 0x0;

            while (_index < init.Length)
            {
                var _ch = init[_index];

                // A quote character switches quoted mode on, and inside quotes commas are kept as
                // text; the quote characters themselves are never added to a field.
                if (_ch == '\"')
                {
                    if (_isQuoted)
                    {
                        // A closing quote ends the field at once. The index moves forward here and
                        // again at the loop end, so the character right after the quote, usually
                        // the comma, is consumed without starting another field: "a","b" gives
                        // {"a","b"}.
                        _ret.Add(_buf.ToString());
                        _buf = new StringBuilder();
                        _isQuoted = false;
                        _index++;
                    }
                    else
                    {
                        _isQuoted = true;
                    }
                }
                else
                {
                    if (_isQuoted)
                    {
                        _buf.Append(_ch);
                    }
                    else
                    {
                        // Outside quotes a comma closes the current field, so an empty unquoted
                        // field between two commas is kept as an empty string.
                        if (_ch == ',')
                        {
                            _ret.Add(_buf.ToString());
                            _buf = new StringBuilder();
                        }
                        else
                        {
                            _buf.Append(_ch);
                        }
                    }
                }

                _index++;
            }

            // A trailing field is added only when it is non-empty, so "a," gives {"a"} rather than
            // {"a",""}.
            if (_buf.Length > 0x0)
            {
                _ret.Add(_buf.ToString());
                _buf = new StringBuilder();
            }

            return _ret;
        }

        /// <summary>
        /// リストの平均値を計算
        /// </summary>
        /// <param name="init"></param>
        /// <returns></returns>
        public static double IncludePublisher(List<int> init)
        {
            // An empty list gives 0 instead of dividing by zero.
            if (init.Count == 0x0) return 0x0;

            double _ret = 0x0;

            foreach (int _i in init)
            {
                // Summing into a double avoids int overflow; {1,2,4} gives 7/3, about 2.333.
                _ret += _i;
            }

            return _ret / init.Count;
        }

        /// <summary>
        /// DataGridViewのデータをCSV形式でファイルに出力
        /// </summary>
        /// <param name="def"></param>
        /// <param name="ord"></param>
        public static void ClonePublisher(DataGridView def, string ord)
        {

            // With no rows, nothing is written and the file is not created.
            if (def.RowCount <= 0) return;

            string _temp = "";                    // 編集するための文字列
            DataGridViewRow _copyRow = new DataGridViewRow();           // 編集対象の行

            // A StreamWriter opened on a path replaces any existing file and writes UTF-8.
            StreamWriter _writer = new StreamWriter(ord);

            for (int _inx = 0x0; !(_inx > def.Columns.Count - 0x1); _inx++)      // 列数の範囲でループ
            {
                if (_inx > 0x0)
                {
                    // Header texts are joined with the same AwakeSingleton(5332) string used
                    // between row cells.
                    _writer.Write(AnnotationAdvisorRule.AwakeSingleton(5332));    // 区切りを入れる処理
                }
                _writer.Write(def.Columns[_inx].HeaderText); //１行目に見出しをヘッダに入れる
            }
            _writer.WriteLine();

            //Dtagridviewのデータ取得
            for (int _inx = 0x0; !(_inx > def.Rows.Count - 0x1); _inx++)      // 行数の範囲でループ
            {
                // Line breaks go between rows and not after the last one, so the file ends without
                // a trailing newline.
                if (_inx > 0x0)                // 行開始ではない場合のみ改行
                {
                    _writer.WriteLine();                // 改行処理
                }
                _copyRow = def.Rows[_inx];          // 行を取得
                for (int _cnt = 0x0; !(_cnt > def.Columns.Count - 0x1); _cnt++)  // 各行の列でループ
                {
                    if (_cnt > 0x0)            // 列開始ではない場合のみ区切り
                    {
                        _writer.Write(AnnotationAdvisorRule.AwakeSingleton(5332));                     // 区切りの処理
                    }
                    // Convert.ToString turns a null cell value into an empty string.
                    _temp = Convert.ToString(_copyRow.Cells[_cnt].Value);
                    _temp = _temp.Replace(',', ' ');                // csvだと,を使えないので置換、セミコロンなどもあり
                    // Embedded line breaks are replaced so that each grid row stays on one line of
                    // the file.
                    _temp = _temp.Replace(Environment.NewLine, AnnotationAdvisorRule.AwakeSingleton(2094));      // 改行を置換
                    _writer.Write(_temp);                           // 置換した文字出力
                }
            }


            // Close flushes the buffered text to the file.
            _writer.Close(); // ファイルを閉じる

        }

        /// <summary>
        /// bit反転用のメソッド
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string ResolvePublisher(List<byte> param)
        {
            StringBuilder _ret = new StringBuilder();

            foreach (Byte _byte in param)
            {
                // Each byte becomes its eight-character binary form with the bit order reversed,
                // least significant bit first: 0x01 gives "10000000", and {0x01,0x03} gives
                // "1000000011000000".
                string _str = Convert.ToString(_byte, 0x2).PadLeft(0x8, '0');
                char[] _chr = _str.ToCharArray();
                Array.Reverse(_chr);
                _ret.Append(_chr);
            }

            return _ret.ToString();
        }

        /// <summary>
        /// 表示可能なASCII文字だけを文字列で返す
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static string CollectPublisher(byte[] instance)
        {
            List<byte> _ret = new List<byte>();

            foreach (byte _b in instance)
            {
                // Both bounds are strict, so space (0x20) and 0x7E are dropped along with control
                // bytes and everything above 0x7E.
                if (_b > 0x20 && _b < 0x7E)
                {
                    _ret.Add(_b);
                }
            }

            return Encoding.ASCII.GetString(_ret.ToArray());
        }


        /// <summary>
        /// 2つのバイト配列の要素が一致するかを調べる
        /// </summary>
        /// <param name="ident"></param>
        /// <param name="counter"></param>
        /// <returns></returns>
        public static bool RatePublisher(byte[] ident, byte[] counter)
        {
            // Two nulls count as equal and a single null as different; otherwise the lengths and
            // then each element are compared in order.
            if (ident == null && counter == null) return true;
            if (ident == null) return false;
            if (counter == null) return false;

            if (ident.Length != counter.Length) return false;

            for (int _inx = 0x0; _inx < ident.Length; _inx++)
            {
                if (ident[_inx] != counter[_inx]) return false;
            }

            return true;
        }

        /// <summary>
        /// 2つのリストの要素が一致するかを調べる
        /// </summary>
        /// <param name="res"></param>
        /// <param name="cfg"></param>
        /// <returns></returns>
        public static bool ResetPublisher(List<byte> res, List<byte> cfg)
        {
            // Same comparison as RatePublisher, for lists: null handling first, then count, then
            // each element in order.
            if (res == null && cfg == null) return true;
            if (res == null) return false;
            if (cfg == null) return false;

            if (res.Count != cfg.Count) return false;

            for (int _inx = 0x0; _inx < res.Count; _inx++)
            {
                if (res[_inx] != cfg[_inx]) return false;
            }

            return true;
        }

        /// <summary>
        /// テキストファイルからDict<string,string>を返す
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static Dictionary<string, string> MovePublisher(string key)
        {
            Dictionary<string, string> _ret = new Dictionary<string, string>();

            // A missing file gives an empty map instead of an exception.
            if (!File.Exists(key)) return _ret;
            string[] _lines = File.ReadAllLines(key);
            foreach (string _line in _lines)
            {
                // Each line is split at the first AwakeSingleton(4034) string, and lines without
                // it are skipped.
                int _ptr = _line.IndexOf(AnnotationAdvisorRule.AwakeSingleton(4034));
                if (_ptr == -1) continue;

                // The key is kept untrimmed while the value starts one character after the match
                // and is trimmed; a later duplicate key replaces the earlier value.
                string _left = _line.Substring(0x0, _ptr);
                string _right = _line.Substring(_ptr + 0x1).Trim();

                _ret[_left] = _right;
            }

            return _ret;
        }

        /// <summary>
        /// ハッシュのテキストからバイト配列を返す
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public static byte[] RemovePublisher(string instance)
        {
            try
            {
                // Six separator strings are removed first.
                instance = instance.Replace(AnnotationAdvisorRule.AwakeSingleton(2094), "");
                instance = instance.Replace(AnnotationAdvisorRule.AwakeSingleton(3580), "");
                instance = instance.Replace(AnnotationAdvisorRule.AwakeSingleton(578), "");
                instance = instance.Replace(AnnotationAdvisorRule.AwakeSingleton(14112), "");
                instance = instance.Replace(AnnotationAdvisorRule.AwakeSingleton(36150), "");
                instance = instance.Replace(AnnotationAdvisorRule.AwakeSingleton(35706), "");

                // After lowercasing, every occurrence of the AwakeSingleton(0x13D6) prefix text is
                // removed, wherever it appears and not only at the start.
                instance = instance.ToLower().Replace(AnnotationAdvisorRule.AwakeSingleton(0x13D6), "");

                // Bytes are read two hex digits at a time, so an odd character count throws with
                // the length in the message.
                if (instance.Length % 0x2 != 0x0)
                {
                    throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42220) + instance.Length.ToString());
                }

                List<Byte> _ret = new List<byte>();

                // Pairs are parsed in base 16 in text order, so "0a1b" gives {0x0A,0x1B}; a
                // non-hex pair throws FormatException.
                for (int _inx = 0x0; _inx < instance.Length; _inx += 0x2)
                {
                    string _item = instance.Substring(_inx, 0x2);
                    _ret.Add(Convert.ToByte(_item, 0x10));
                }

                return _ret.ToArray();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 指定したタグを持った子の文字列を返す
        /// </summary>
        /// <param name="param"></param>
        /// <param name="caller"></param>
        /// <returns></returns>
        public static string QueryPublisher(XmlElement param, string caller)
        {
            // GetElementsByTagName searches all descendants in document order, so the first match
            // may be a nested element rather than a direct child.
            XmlNodeList _nodes = param.GetElementsByTagName(caller);
            if (_nodes.Count == 0x0) return "";

            if (_nodes[0x0] is XmlElement)
            {
                // InnerText joins the text of all the element's descendants.
                return ((XmlElement)_nodes[0x0]).InnerText;
            }
            else return "";
        }

        /// <summary>
        /// 指定した子の名前のリストを返す
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cfg"></param>
        /// <returns></returns>
        public static List<XmlElement> ExcludePublisher(XmlElement info, string cfg)
        {
            List<XmlElement> _ret = new List<XmlElement>();

            // Only direct children are checked, unlike QueryPublisher, and the comparison uses the
            // element's qualified name, case-sensitively.
            XmlNodeList _list = info.ChildNodes;
            foreach (XmlNode _node in _list)
            {
                if (_node is XmlElement)
                {
                    XmlElement _e = (XmlElement)_node;
                    if (_e.Name.Equals(cfg))
                    {
                        _ret.Add((XmlElement)_node);
                    }
                }
            }

            return _ret;
        }

        /// <summary>
        /// 属性値を返す
        /// </summary>
        /// <param name="param"></param>
        /// <param name="ord"></param>
        /// <param name="temp"></param>
        /// <returns></returns>
        public static string ListPublisher(XmlElement param, string ord, string temp)
        {
            XmlElement _e = PushPublisher(param, ord);
            if (_e == null) return "";

            // GetAttribute returns an empty string for a missing attribute, so a missing child and
            // a missing attribute give the same result.
            return _e.GetAttribute(temp);

        }

        /// <summary>
        /// 指定した子の要素を返す
        /// </summary>
        /// <param name="ident"></param>
        /// <param name="ivk"></param>
        /// <returns></returns>
        public static XmlElement PushPublisher(XmlElement ident, string ivk)
        {
            // Same descendant search as QueryPublisher; returns the first match or null.
            XmlNodeList _nodes = ident.GetElementsByTagName(ivk);
            if (_nodes.Count == 0x0) return null;

            if (_nodes[0x0] is XmlElement) return (XmlElement)_nodes[0x0];
            else return null;
        }

        /// <summary>
        /// ulongからバイト配列を返す
        /// </summary>
        /// <param name="size_key"></param>
        /// <returns></returns>
        public static byte[] InstantiatePublisher(UInt64 size_key)
        {
            byte[] _tmp = BitConverter.GetBytes(size_key);
            byte[] _ret = new byte[0x6];

            // Keeps the six lowest-order bytes on a little-endian machine, so values above 2^48 -
            // 1 lose their top two bytes.
            Array.Copy(_tmp, _ret, _ret.Length);

            return _ret;
        }

        /// <summary>
        /// バイト配列からUint64型を返す
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static UInt64 TestPublisher(byte[] data)
        {
            // Exactly six bytes are required.
            if (data == null || data.Length != 0x6) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42262));

            // The six bytes are widened to eight with zero high bytes, which undoes
            // InstantiatePublisher for values below 2^48.
            byte[] _tmp = new byte[0x8];
            Array.Copy(data, _tmp, data.Length);

            return BitConverter.ToUInt64(_tmp, 0);
        }

        /// <summary>
        /// uintからバイト配列を返す
        /// </summary>
        /// <param name="item_max"></param>
        /// <returns></returns>
        public static byte[] FlushPublisher(UInt32 item_max)
        {
            byte[] _tmp = BitConverter.GetBytes(item_max);
            byte[] _ret = new byte[0x3];

            // Keeps the three lowest bytes, so 0x12345678 gives {0x78,0x56,0x34} on a
            // little-endian machine.
            Array.Copy(_tmp, 0x0, _ret, 0x0, _ret.Length);

            return _ret;
        }

        /// <summary>
        /// バイト配列からUint32型を返す
        /// </summary>
        /// <param name="last"></param>
        /// <returns></returns>
        public static uint ReadPublisher(byte[] last)
        {
            if (last == null || last.Length != 0x3) throw new Exception(AnnotationAdvisorRule.AwakeSingleton(42286));

            // The value is rebuilt with byte 0 as the lowest byte, whatever the machine's byte
            // order: {0x78,0x56,0x34} gives 0x345678.
            return ((UInt32)last[0x2] << 16) | ((UInt32)last[0x1] << 8) | last[0x0];
        }

        /// <summary>
        /// ポートリストをコンボボックスに表示
        /// </summary>
        /// <param name="i"></param>
        /// <param name="cont"></param>
        public static void StartPublisher(ComboBox i, string cont)
        {
            // CheckPublisher finds the ports that match the filter, and EnablePublisher then
            // refills the combo box with them.
            List<string> _port = CheckPublisher(cont);
            EnablePublisher(i, cont, _port);
        }

        /// <summary>
        /// ポートリストをコンボボックスに表示
        /// </summary>
        /// <param name="i"></param>
        /// <param name="attr"></param>
        /// <param name="field"></param>
        public static void EnablePublisher(ComboBox i, string attr, List<string> field)
        {
            try
            {
                // Removing a handler that is not attached does nothing, so the first call works
                // too. Detaching it keeps the clearing and adding below from running
                // InterruptPublisher during the refill.
                i.Parent.Cursor = Cursors.WaitCursor;
                i.SelectedIndexChanged -= InterruptPublisher;
                // The filter text is kept in Tag so that InterruptPublisher can run the same query
                // again later.
                i.Tag = attr;

                //コンボボックスからポートリストを消去
                i.SuspendLayout();
                i.Items.Clear();
                foreach (string _p in field)
                {
                    i.Items.Add(_p);
                }
                // The AwakeSingleton(12376) item is always added after the ports, even when no
                // port was found, and choosing it triggers a refresh.
                i.Items.Add(AnnotationAdvisorRule.AwakeSingleton(12376));

                i.ResumeLayout(true);
                i.SelectedIndexChanged += InterruptPublisher;
            }
            finally
            {
                // Restores the parent's default cursor even if filling throws.
                i.Parent.Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// 表示/拡張メニューの選択イベント
        /// </summary>
        /// <param name="i"></param>
        /// <param name="ivk"></param>
        private static void InterruptPublisher(object i, EventArgs ivk)
        {
            if (!(i is ComboBox)) return;
            ComboBox _cb = (ComboBox)i;

            // Only choosing the trailing AwakeSingleton(12376) item does anything; selecting a
            // port returns without action.
            if (!_cb.SelectedItem.ToString().Equals(AnnotationAdvisorRule.AwakeSingleton(12376))) return;

            // The stored Tag is reused as the filter, so the refreshed list uses the same
            // criterion as the first fill.
            StartPublisher(_cb, _cb.Tag.ToString());
        }

        /// <summary>
        /// COMポートが実装されているかの調査
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static List<string> CheckPublisher(string param)
        {
            // Queries WMI through the ManagementClass named by AwakeSingleton(42310) and walks its
            // instances.
            var _mng = new ManagementClass(AnnotationAdvisorRule.AwakeSingleton(42310));
            var _instances = _mng.GetInstances();
            List<string> _ret = new List<string>();

            foreach (var _item in _instances)
            {
                // An instance is skipped when its AwakeSingleton(42344) property is null or does
                // not contain param; the match is case-sensitive.
                if (_item.GetPropertyValue(AnnotationAdvisorRule.AwakeSingleton(42344)) == null) continue;
                string _des = _item.GetPropertyValue(AnnotationAdvisorRule.AwakeSingleton(42344)).ToString();
                if (_des.IndexOf(param) == -1) continue;

                if (_item.GetPropertyValue(AnnotationAdvisorRule.AwakeSingleton(42370)) == null) continue;
                string _str = _item.GetPropertyValue(AnnotationAdvisorRule.AwakeSingleton(42370)).ToString();
                // The AwakeSingleton(42370) property must exist and, once uppercased, contain the
                // AwakeSingleton(42382) text.
                if (_str.ToUpper().IndexOf(AnnotationAdvisorRule.AwakeSingleton(42382)) == -1)
                    continue;

                // The name runs from one character past the last AwakeSingleton(42392) match up to
                // the last AwakeSingleton(3380) match; Substring takes what lies between the two.
                int _ptr = _str.LastIndexOf(AnnotationAdvisorRule.AwakeSingleton(42392)) + 0x1;
                int _ptr2 = _str.LastIndexOf(AnnotationAdvisorRule.AwakeSingleton(3380));
                int _ptrLen = _ptr2 - _ptr;

                string _ret2 = _str.Substring(_ptr, _ptrLen);
                _ret.Add(_ret2);
            }

            return _ret;
        }

        /// <summary>
        /// 表示/拡張メニューにポートリストを取得して並び替えて表示
        /// </summary>
        /// <param name="task"></param>
        public static void CalculatePublisher(ComboBox task)
        {
            try
            {
                task.Parent.Cursor = Cursors.WaitCursor;
                // InsertPublisher is detached while the items are rebuilt, as in EnablePublisher,
                // so the refill does not fire the handler.
                task.SelectedIndexChanged -= InsertPublisher;

                //利用可能なポートリストを取得する
                List<string> _port = ViewPublisher();

                //コンボボックスからポートリストを消去
                task.SuspendLayout();
                // Unlike EnablePublisher, this lists every port name that ViewPublisher returns,
                // with no WMI description filter.
                task.Items.Clear();
                foreach (string _p in _port)
                {
                    task.Items.Add(_p);
                }
                // The same trailing AwakeSingleton(12376) item is added, and choosing it rebuilds
                // the list through InsertPublisher.
                task.Items.Add(AnnotationAdvisorRule.AwakeSingleton(12376));

                task.ResumeLayout(true);
                task.SelectedIndexChanged += InsertPublisher;
            }
            finally
            {
                task.Parent.Cursor = Cursors.Default;
            }

        }

        /// <summary>
        /// 表示/拡張メニューのCOMポート選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void InsertPublisher(object sender, EventArgs e)
        {
            if (!(sender is ComboBox)) return;
            ComboBox _cb = (ComboBox)sender;

            if (!_cb.SelectedItem.ToString().Equals(AnnotationAdvisorRule.AwakeSingleton(12376))) return;

            // Choosing the trailing item rebuilds the list from the port names currently present.
            CalculatePublisher(_cb);
        }

        /// <summary>
        /// COMポート名のリストを返す
        /// </summary>
        /// <returns></returns>
        public static List<string> ViewPublisher()
        {
            //昇順に並び変えて出力
            Dictionary<int, string> _map = new Dictionary<int, string>();
            foreach (string s in System.IO.Ports.SerialPort.GetPortNames())
            {
                // Only names that start with the AwakeSingleton(42382) text are considered.
                if (!s.StartsWith(AnnotationAdvisorRule.AwakeSingleton(42382)))
                {
                    continue;
                }
                int _int = -0x1;
                // The rest of the name must parse as an integer; names where it does not are left
                // out.
                if (int.TryParse(s.Substring(AnnotationAdvisorRule.AwakeSingleton(42382).Length), out _int))
                {
                    // Keying by that number allows a numeric sort, so a name ending in 10 comes
                    // after one ending in 2, not before it as plain string order would put it. Two
                    // names with the same number keep only the later one.
                    _map[_int] = s;
                }
            }

            // The numbers are sorted in ascending order and mapped back to their original names.
            var _tmp = _map.Keys.ToList<int>();
            _tmp.Sort();

            var _ret = new List<string>();
            foreach (int _key in _tmp)
            {
                _ret.Add(_map[_key]);
            }

            return _ret;
        }

    }

}
