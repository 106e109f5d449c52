/*
 * Turns ANC filter parameter text into FilterCoefs objects, and such text back into the byte
 * layout a device takes. The text is a key/value map whose keys are a prefix plus an index.
 * readAncFile and readAncFile_try_un_decrypt get the lines from a file. readAnc parses them with
 * Utils.toDic and builds one FilterCoefs per complete prefix, and readAncFileFFFB picks out the FF
 * or FB results in key order. toAncByteData packs values by IC type, and convert unpacks a
 * 162-byte block of 54 signed 24-bit values. The IC type sets the value count per prefix, how raw
 * values are sign-extended and whether AncDutUtil.merge281_L12_to_L1 runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WeldaRex.eq_tuning.filter;
using WeldaRex.anc_tuning_2020.manual;
using System.IO;

namespace WeldaRex.anc_tuning_2020.ab_param
{
    public class AB_Param_Utils
    {
        /// <summary>
        /// Feed-forward prefixes, one per scenario; readAnc and toAncByteData both use membership
        /// in this array to choose the FF value count.
        /// </summary>
        public static readonly string[] ANC_FF_KEY = new string[] { "ANC_L", "ANC_1_L", "ANC_2_L", "ANC_3_L" };
        /// <summary>
        /// Feedback prefixes, one per scenario; membership here selects the FB value count and
        /// ANCType.FB.
        /// </summary>
        public static readonly string[] ANC_FB_KEY = new string[] { "ANC_R", "ANC_1_R", "ANC_2_R", "ANC_3_R" };


        /// <summary>
        /// Music prefixes for the four sample rates; the PRU327 table repeats this group for each
        /// further scenario suffix, 16 prefixes in all.
        /// </summary>
        public static readonly string[] ANC_MUSIC_KEY = new string[] { "ANCEq44K_L", "ANCEq48K_L", "ANCEq88K_L", "ANCEq96K_L" };
        public static readonly string[] ANC_MUSIC_KEY_327 = new string[] { "ANCEq44K_L", "ANCEq48K_L", "ANCEq88K_L", "ANCEq96K_L",
            "ANCEq44K_1_L", "ANCEq48K_1_L", "ANCEq88K_1_L", "ANCEq96K_1_L",
            "ANCEq44K_2_L", "ANCEq48K_2_L", "ANCEq88K_2_L", "ANCEq96K_2_L",
            "ANCEq44K_3_L", "ANCEq48K_3_L", "ANCEq88K_3_L", "ANCEq96K_3_L" };

        /// <summary>
        /// Prefix of the HT set; it is in none of the FF, FB or music lists, so readAnc gives it
        /// the FF default type.
        /// </summary>
        public static readonly string ANC_HT_KEY = "HTEq_L";
        /// <summary>
        /// Key whose value names the IC type that wrote the file, compared against ICType enum
        /// names.
        /// </summary>
        public static readonly string ANC_ICType = "ICType";

        /// <summary>
        /// Packs the values stored under KEY_PREFIX0, KEY_PREFIX1, and so on into bytes. With
        /// ICType PRU327 each value becomes four BitConverter bytes: 44 values for an FF prefix and
        /// 29 for an FB prefix, with missing indices skipped and no length check; any other prefix
        /// throws. Otherwise 54 indices are read and the low three bytes of each are kept, so a
        /// full set is 162 bytes. That path returns null when no key matched and throws when only
        /// part of the set is present.
        /// </summary>
        public static List<byte> toAncByteData(Dictionary<string, string> dicVal, string KEY_PREFIX)
        {
            List<byte> ret = new List<byte>();
            if (dicVal.ContainsKey(ANC_ICType))
            {
                if ( dicVal[ANC_ICType].Equals(ICType.PRU327.ToString()) )
                {
                    List<string> ff_keys = new List<string>();
                    ff_keys.AddRange(ANC_FF_KEY);
                    List<string> fb_keys = new List<string>();
                    fb_keys.AddRange(ANC_FB_KEY);
                    int cnt = 0;
                    if ( ff_keys.Contains(KEY_PREFIX))
                    {
                        // Example: an FF prefix on PRU327 with all 44 keys present gives 44 × 4 =
                        // 176 bytes.
                        cnt = 32 + 12;
                    }
                    else if (fb_keys.Contains(KEY_PREFIX))
                    {
                        cnt = 24 + 5;
                    }
                    else
                    {
                        throw new Exception("unknown : " + KEY_PREFIX);

                    }
                    for (int i = 0; i < cnt; i++)
                    {
                        string key = KEY_PREFIX + i;
                        if (dicVal.ContainsKey(key))
                        {
                            uint val = Utils.toUInt32(dicVal[key]);
                            byte[] data = BitConverter.GetBytes(val);
                            ret.AddRange(data);
                        }
                    }
                    LogBinMsg.getLog().log("toAncByteData." + KEY_PREFIX + "=" + ret.Count.ToString());
                    return ret;
                }
            }
            for (int k = 0; k < 54; k++)
            {
                string key = KEY_PREFIX + k.ToString();
                if (dicVal.ContainsKey(key))
                {
                    uint val = Utils.toUInt32(dicVal[key]);
                    byte[] data = BitConverter.GetBytes(val);
                    // BitConverter follows host byte order; on a little-endian host these are the
                    // low, middle and high bytes of the 24-bit value, the layout convert reads
                    // back.
                    ret.Add(data[0]);
                    ret.Add(data[1]);
                    ret.Add(data[2]);
                }
            }
            if (ret.Count == 0)
                return null;
            if (ret.Count != (3 * 54))
                throw new Exception("data error : " + KEY_PREFIX);
            return ret;
        }

        /// <summary>
        /// Reads a file that Utils.unzipDecrypt turns into text and parses it line by line with
        /// readAnc; any error from decryption or parsing propagates.
        /// </summary>
        public static Dictionary<string, FilterCoefs> readAncFile(string fn, ICType ictype)
        {
            string txt = Utils.unzipDecrypt(fn);
            string[] lines = txt.Split('\n');
            return readAnc(lines, ictype);
        }
        /// <summary>
        /// Tries the decrypted form first; only a CryptographicException leads to a second attempt
        /// that reads the file as plain text lines. If that attempt also fails, the first
        /// cryptographic exception is the one thrown. Other errors from the first attempt, such as
        /// an IC series mismatch, propagate at once.
        /// </summary>
        public static Dictionary<string, FilterCoefs> readAncFile_try_un_decrypt(string fn, ICType ic_type)
        {
            try
            {
                return readAnc(Utils.unzipDecrypt(fn).Split('\n'), ic_type);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                try
                {
                    return readAnc(File.ReadAllLines(fn), ic_type);
                } catch (Exception ex_)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Unpacks a 162-byte block, the 3 × 54 layout toAncByteData produces, into 54 ints; a null
        /// array or any other length throws.
        /// </summary>
        public static FilterCoefs convert(byte[] data, ICType ic_type, ANCType anc_type)
        {
            if (data == null || data.Length != 162)
            {
                throw new Exception("no_error");
            }
            List<int> vals = new List<int>();
            using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
            {
                for (int i = 0; i < 54; i++)
                {
                    byte[] bs = br.ReadBytes(3);
                    // Little-endian 24-bit signed: the top byte is cast to sbyte so its sign
                    // spreads into the upper bits. Example: bytes 00 00 80 give -128 << 16 =
                    // -8388608, and FF FF FF gives -1.
                    int val = bs[0] | (bs[1] << 8) | (((sbyte)bs[2]) << 16);
                    vals.Add(val);
                }
            }
            // Here PRU327 is merged as well as PRU281, whereas readAnc merges only PRU281 FF and
            // FB sets.
            if (ic_type == ICType.PRU281 || ic_type == ICType.PRU327)
                AncDutUtil.merge281_L12_to_L1(vals);
            FilterCoefs fc = new FilterCoefs(vals, anc_type, ic_type);
            return fc;
        }
        /// <summary>
        /// Builds a FilterCoefs for each known prefix whose value set is complete, keyed and named
        /// by that prefix. A file that records an ICType different from ic_type is rejected with
        /// both IC series names in the message; a file without an ICType entry is accepted.
        /// Incomplete or absent sets are left out of the result without error.
        /// </summary>
        public static Dictionary<string, FilterCoefs> readAnc(string[] lines, ICType ic_type)
        {
            Dictionary<string, string> dicVal = Utils.toDic(lines);

            if (dicVal.ContainsKey(ANC_ICType))
            {
                string ictype_read = dicVal[ANC_ICType];
                if (!ictype_read.Equals(ic_type.ToString()))
                {
                    string ic_series_project = anc_prj.AncProjectFile.get_IC_Series(ic_type);
                    string ic_series_read = anc_prj.AncProjectFile.get_IC_Series(ictype_read);
                    throw new Exception("IC Series not match\r\n"
                        + "Project :"+ ic_series_project +"\r\n"
                        + "ANC File :"+ ic_series_read +"\r\n");
                }
            }

            List<string> filterKey = new List<string>();
            filterKey.AddRange(ANC_FF_KEY);
            filterKey.AddRange(ANC_FB_KEY);
            if ( ic_type == ICType.PRU327)
                filterKey.AddRange(ANC_MUSIC_KEY_327);
            else
                filterKey.AddRange(ANC_MUSIC_KEY);
            filterKey.Add(ANC_HT_KEY);

            List<string> ff_keys = new List<string>();
            ff_keys.AddRange(ANC_FF_KEY);
            List<string> fb_keys = new List<string>();
            fb_keys.AddRange(ANC_FB_KEY);
            List<string> music_keys = new List<string>();
            if (ic_type == ICType.PRU327)
                music_keys.AddRange(ANC_MUSIC_KEY_327);
            else
                music_keys.AddRange(ANC_MUSIC_KEY);

            Dictionary<string, FilterCoefs> ret = new Dictionary<string, FilterCoefs>();
            foreach (string key_base in filterKey)
            {
                // HTEq_L matches none of the lists below and keeps this FF default.
                ANCType anc_type = ANCType.FF;
                if (ff_keys.Contains(key_base))
                    anc_type = ANCType.FF;
                else if (fb_keys.Contains(key_base))
                    anc_type = ANCType.FB;
                else if (music_keys.Contains(key_base))
                    anc_type = ANCType.Music;

                bool isQ32 = EQ_ANC.getQNumber(ic_type,anc_type) == 32;
                bool isQ28 = EQ_ANC.getQNumber(ic_type,anc_type) == 28;
                List<int> vals = new List<int>();
                // 54 values per set, except on PRU327, where FF, music and HT sets hold 44 and FB
                // sets 29.
                int max_cnt = 54;
                if ( ic_type == ICType.PRU327 )
                {
                    if (anc_type == ANCType.FF || anc_type == ANCType.Music)
                        max_cnt = 32 + 12;
                    else if (anc_type == ANCType.FB)
                        max_cnt = 24 + 5;
                }
                for (int j = 0; j < max_cnt; j++)
                {
                    string key_value = key_base + j.ToString();
                    if (dicVal.ContainsKey(key_value))
                    {
                        uint val = Utils.toUInt32(dicVal[key_value]);
                        // On PRU327, index 1 is read as a 30-bit signed value whatever the Q
                        // number. All other values go by Q32 (raw bits), Q28 or the 24-bit
                        // default.
                        if ( ic_type == ICType.PRU327 && j == 1 )
                        {
                            vals.Add(Utils.to30bitsSignedInt(val));
                        } else if (isQ32)
                        {
                            vals.Add((int)val);
                        }
                        else if (isQ28)
                        {
                            vals.Add(Utils.to28bitsSignedInt(val));
                        }
                        else
                        {
                            vals.Add(Utils.to3byteSignedInt(val));
                        }
                    }
                }
                // A gap at any index leaves fewer values than max_cnt, so the whole prefix is
                // skipped.
                if (vals.Count == max_cnt)
                {
                    if (ic_type == ICType.PRU281)
                    {
                        if (ff_keys.Contains(key_base) || fb_keys.Contains(key_base))
                            AncDutUtil.merge281_L12_to_L1(vals);
                    }
                    FilterCoefs fc;
                    fc = new FilterCoefs(vals, anc_type, ic_type);
                    fc.name = key_base;
                    ret[key_base] = fc;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the FF or FB sets of a file in scenario order, using the IC type in
        /// AncDutUtil.CurrentICType. Prefixes absent from the file are left out, so the list may
        /// hold fewer than four entries.
        /// </summary>
        public static List<FilterCoefs> readAncFileFFFB(string fn, bool isFF)
        {
            string[] key_names;
            if (isFF)
                key_names = ANC_FF_KEY;
            else
                key_names = ANC_FB_KEY;
            Dictionary<string, FilterCoefs> dic = readAncFile(fn, AncDutUtil.CurrentICType);
            List<FilterCoefs> ret = new List<FilterCoefs>();
            foreach (string key in key_names)
            {
                if (dic.ContainsKey(key))
                    ret.Add(dic[key]);
            }
            return ret;
        }
    }
}
