/*
 * Builds an ANC filter set as a pair of FilterCoefs, FF and FB, from one of four sources: a list
 * of 108 per-coefficient byte arrays, a packed byte image whose layout depends on the IC type, a
 * file read through AB_Param_Utils, or a key-to-coefficients dictionary. The file and dictionary
 * paths go through load. Load takes profile 0 as this instance's own pair and fills ANC_FILES with
 * child instances, one for each of the four profile indices whose FF and FB keys are both present.
 * toImageData serializes only the own pair. toImageDatas serializes all four profile slots in
 * order and writes empty coefficients for absent slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.ab_param;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.eq_tuning.filter;

namespace WeldaRex.enum_struct.anc
{
    public class ANC_File
    {
        public const int MAX_NUM_PROFILE = 4;
        public const int MAX_LEN_NAME = 32;

        public string Name { get; set; }
        public string Filename { get; }

        public FilterCoefs FF { get; set; }
        public FilterCoefs FB { get; set; }

        public string anc_file_alltxt;

        private ICType _ic_type = ICType.PRU279;
        /// <summary>
        /// Each instance allocates its own four-slot array, including the profile children made in
        /// load, whose arrays stay all null.
        /// </summary>
        public ANC_File[] ANC_FILES { get; } = new ANC_File[MAX_NUM_PROFILE];
        /// <summary>
        /// Used by load to build profile children; it sets only the IC type and leaves FF, FB and
        /// Name for the caller to fill.
        /// </summary>
        private ANC_File(ICType ic_type) {
            _ic_type = ic_type;
        }
        public ANC_File(ICType ic_type , List<byte[]> list4byteLR) {
            // Exactly 108 entries are required: indices 0–53 become FF and 54–107 become FB.
            if ((list4byteLR == null) || (list4byteLR.Count != 108)) {
                throw new Exception("data_error");
            }
            _ic_type = ic_type;
            List<int> listFF = new List<int>();
            List<int> listFB = new List<int>();
            for (int i = 0; i < 108; i++) {
                byte[] data = list4byteLR[i];
                // Reads a little-endian 24-bit signed value; the third byte is cast through sbyte
                // so the sign extends. Example: bytes FF FF 7F give 0x7FFFFF = 8388607, and bytes
                // 00 00 80 give -8388608. Any fourth byte is ignored here.
                int val = (int)(data[0] | data[1] << 8 | (sbyte)data[2] << 16);
                if(_ic_type == ICType.PRU281)
                    if (i == 1 || i == 55)
                        val = (int)BitConverter.ToInt32(data, 0);
                if (i < 54) {
                    listFF.Add(val);
                } else {
                    listFB.Add(val);
                }
            }
            FF = new FilterCoefs(listFF, ANCType.FF,_ic_type);
            FB = new FilterCoefs(listFB, ANCType.FB,_ic_type);
        }
        public ANC_File(ICType ic_type,string name,byte[] data) {
            if (ic_type == ICType.PRU327)
            {
                // PRU327 images hold 44 FF words followed by 29 FB words, four bytes each: 73 × 4
                // = 292 bytes. Other IC types use 108 three-byte values, which is 324 bytes.
                if ((data == null) || (data.Length != (44 + 29) * 4))
                {
                    throw new Exception("data_error");
                }
            }
            else {
                if ((data == null) || (data.Length != 108 * 3))
                {
                    throw new Exception("data_error");
                }
            }
            _ic_type = ic_type;
            Name = name;
            List<int> listFF = new List<int>();
            List<int> listFB = new List<int>();
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            if (_ic_type == ICType.PRU327)
            {
                for (int i = 0; i < 44; i += 1)
                {
                    uint rd = br.ReadUInt32();
                    // Word 1 of each section goes through Utils.to30bitsSignedInt; every other
                    // word keeps its raw 32 bits and is cast to int.
                    int val = (int)(i == 1 ? (uint)Utils.to30bitsSignedInt(rd) : rd);
                    listFF.Add(val);
                }
                for (int i = 0; i < 29; i += 1)
                {
                    uint rd = br.ReadUInt32();
                    int val = (int)(i == 1 ? (uint)Utils.to30bitsSignedInt(rd) : rd);
                    listFB.Add(val);
                }
            }
            else
            {
                for (int i = 0; i < 108; i += 1)
                {
                    byte[] data_byte = br.ReadBytes(3);
                    // Uses the same 24-bit sign extension as the list constructor, taking three
                    // bytes per value in order.
                    int val = (int)data_byte[0] | (int)data_byte[1] << 8 | (int)(sbyte)data_byte[2] << 16;
                    if (i < 54)
                    {
                        listFF.Add(val);
                    }
                    else
                    {
                        listFB.Add(val);
                    }
                }
                if (_ic_type == ICType.PRU281) {
                    // For PRU281, each half is passed to AncDutUtil.merge281_L12_to_L1 after the
                    // split, rather than using the per-index 32-bit read of the list constructor.
                    AncDutUtil.merge281_L12_to_L1(listFF);
                    AncDutUtil.merge281_L12_to_L1(listFB);
                }
            }
            FF = new FilterCoefs(listFF, ANCType.FF,_ic_type);
            FB = new FilterCoefs(listFB, ANCType.FB,_ic_type);
        }


        public ANC_File(string fn, ICType ic_type , bool is_try_un_decrypt = false) {
            _ic_type = ic_type;
            // The flag only chooses which AB_Param_Utils reader parses the file; load then checks
            // the resulting dictionary the same way in both cases.
            Dictionary<string, FilterCoefs> dic = is_try_un_decrypt ? AB_Param_Utils.readAncFile_try_un_decrypt(fn,_ic_type) : AB_Param_Utils.readAncFile(fn,_ic_type);
            load(dic);
            FileInfo fileinfo = new FileInfo(fn);
            // Name is the file name without its directory, while Filename keeps the path as given.
            // Filename is get-only, so it stays null for every other constructor.
            this.Name = fileinfo.Name;
            Filename = fn;
        }
        public ANC_File(ICType ic_type , Dictionary<string, FilterCoefs> dic) {
            _ic_type = ic_type;
            // Every FF and FB key missing from dic is added with empty coefficients of the
            // matching type. Load therefore finds key 0 of each, and every listed profile slot
            // gets filled. The caller's dictionary is modified in place.
            List<string> listkeywithLR = new List<string>();
            listkeywithLR.AddRange(AB_Param_Utils.ANC_FF_KEY);
            listkeywithLR.AddRange(AB_Param_Utils.ANC_FB_KEY);
            List<string> listB = new List<string>();
            listB.AddRange(AB_Param_Utils.ANC_FB_KEY);
            foreach (string key in listkeywithLR) {
                ANCType type = ANCType.FF;
                // A key is classed FB when it appears in ANC_FB_KEY; every other key stays FF.
                if (listB.Contains(key)) {
                    type = ANCType.FB;
                }
                if (!dic.ContainsKey(key)) {
                    dic[key] = FilterCoefs.empty(type,ic_type);
                }
            }
            this.load(dic);
        }
        private void load(Dictionary<string, FilterCoefs> dic) {
            // Profile 0's FF and FB entries are required. If either is absent, the constructor
            // throws with the missing key in the message.
            if (!dic.ContainsKey(AB_Param_Utils.ANC_FF_KEY[0])) {
                throw new Exception("filter not found : " + AB_Param_Utils.ANC_FF_KEY[0]);
            }
            if (!dic.ContainsKey(AB_Param_Utils.ANC_FB_KEY[0])) {
                throw new Exception("filter not found : " + AB_Param_Utils.ANC_FB_KEY[0]);
            }
            this.FF = dic[AB_Param_Utils.ANC_FF_KEY[0]];
            this.FB = dic[AB_Param_Utils.ANC_FB_KEY[0]];
            for (int i=0; i<MAX_NUM_PROFILE;i++) {
                // A profile slot is filled only when both its FF and FB keys are present;
                // otherwise it stays null.
                if (dic.ContainsKey(AB_Param_Utils.ANC_FF_KEY[i]) && dic.ContainsKey(AB_Param_Utils.ANC_FB_KEY[i])) {
                    ANC_FILES[i] = new ANC_File(_ic_type);
                    ANC_FILES[i].FF = dic[AB_Param_Utils.ANC_FF_KEY[i]];
                    ANC_FILES[i].FB = dic[AB_Param_Utils.ANC_FB_KEY[i]];
                    ANC_FILES[i].Name = "";
                }
            }
            var ANC_MUSIC_KEY = _ic_type == ICType.PRU327 ? AB_Param_Utils.ANC_MUSIC_KEY_327 : AB_Param_Utils.ANC_MUSIC_KEY;

            List<FilterCoefs> list_AnC_music_fc = new List<FilterCoefs>();
            foreach (string s in ANC_MUSIC_KEY) {
                if (dic.ContainsKey(s)) {
                    list_AnC_music_fc.Add(dic[s]);
                }
            }
        }
        /// <summary>
        /// Returns the indices whose slot holds a child with both FF and FB set. For example, after
        /// load from a dictionary with keys for profiles 0 and 2 only, it returns [0, 2].
        /// </summary>
        public List<int> getAvailableIndex() {
            List<int> ret = new List<int>();
            if (ANC_FILES == null) {
                return ret;
            }
            for (int i = 0; i < MAX_NUM_PROFILE; i++) {
                if ((ANC_FILES[i] != null) && (ANC_FILES[i].FF != null) && (ANC_FILES[i].FB != null)) {
                    ret.Add(i);
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds the byte image of an empty coefficient pair: 292 zero bytes for PRU327, otherwise
        /// two serializations of FilterCoefs.empty(ANCType.FF).
        /// </summary>
        public static List<byte> toEmpty(ICType ic_type) {
            List<byte> ret = new List<byte>();
            if (ic_type == ICType.PRU327)
            {
                ret.AddRange(new byte[44 * 4]);
                ret.AddRange(new byte[29 * 4]);
            }
            else {
                ret.AddRange(FilterCoefs.empty(ANCType.FF).toImageData());
                ret.AddRange(FilterCoefs.empty(ANCType.FF).toImageData());
            }
            return ret;
        }
        /// <summary>
        /// Serializes FF bytes followed by FB bytes for this instance only; profile children are
        /// not included.
        /// </summary>
        public List<byte> toImageData() {
            List<byte> ret = new List<byte>();
            ret.AddRange(FF.toImageData());
            ret.AddRange(FB.toImageData());
            return ret;
        }
        /// <summary>
        /// Writes the four profile slots in index order, each as FF then FB, so a slot's position
        /// in the output depends on the sizes of the slots before it. Null slots are written the
        /// same way toEmpty writes them.
        /// </summary>
        public List<byte> toImageDatas() {
            if (ANC_FILES == null) {
                throw new Exception("no ANC_FILES");
            }
            List<byte> ret = new List<byte>();
            for (int i = 0; i < MAX_NUM_PROFILE;i++) {
                if (ANC_FILES[i] != null) {
                    ret.AddRange(ANC_FILES[i].FF.toImageData());
                    ret.AddRange(ANC_FILES[i].FB.toImageData());
                    // The logging calls toImageData again, so each coefficient set of a filled
                    // slot is serialized twice more.
                    LogBinMsg.getLog().log(i.ToString() +".toImageDatas.ff.count=" +ANC_FILES[i].FF.toImageData().Count.ToString())  ;
                    LogBinMsg.getLog().log(i.ToString() +".toImageDatas.fb.count=" +ANC_FILES[i].FB.toImageData().Count.ToString())  ;
                } else {
                    if (_ic_type == ICType.PRU327)
                    {
                        ret.AddRange(new byte[44 * 4]);
                        ret.AddRange(new byte[29 * 4]);
                    }
                    else
                    {
                        ret.AddRange(FilterCoefs.empty(ANCType.FF).toImageData());
                        ret.AddRange(FilterCoefs.empty(ANCType.FF).toImageData());
                    }
                }
            }
            return ret;
        }
    }
}
