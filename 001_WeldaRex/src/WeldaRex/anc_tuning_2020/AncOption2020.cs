/*
 * Holds ANC tuning settings as one shared instance: file and folder names for the tuning workflow,
 * mic-gain register tables, and the project file and device info. Folder paths are rebuilt from
 * folder_working and folder_matlab on every read, so changeWorkingFolder redirects every wav and
 * result path at once. Several methods form delete-then-check pairs around external tools: stale
 * outputs are removed first, so a later existence check passes only for files written since.
 * Coefficient methods turn either manual filter designs from the project file or AI-tuning text
 * into lists of byte arrays for the current IC type.
 */
using WeldaRex.enum_struct.anc;
using System;
using System.Collections.Generic;
using System.IO;
using WeldaRex.audio_tuning;
using WeldaRex.anc_tuning_2020;
using WeldaRex.anc_tuning_2020.anc_prj;
using WeldaRex.eq_tuning.filter;
using WeldaRex.anc_tuning_2020.manual;

namespace WeldaRex.anc_tuning_2020
{

    /// <summary>
    /// Singleton: the constructor is private and every caller shares the instance from
    /// getAncOption2020, so methods that use _option and methods that use this act on the same
    /// object.
    /// </summary>
    public class AncOption2020
    {

        /// <summary>
        /// Each entry equals the CH2_REG_DATA entry at the same index shifted left by 8 bits (6
        /// becomes 0x600, 131078 becomes 0x2000600). This lets applyMicGain OR one entry from each
        /// table into a single register word. Both tables hold 31 entries, so valid indexes are 0
        /// to 30.
        /// </summary>
        public static readonly uint[] CH1_REG_DATA = { 0x600, 0x700, 0x800, 0x900, 0xA00, 0xB00, 0xC00, 0xD00, 0xE00, 0xF00, 0x1000, 0x1100, 0x1200, 0x1300, 0x1400, 0x1500, 0x1600, 0x1700, 0x1800, 0x1900, 0x1A00, 0x2000600, 0x2000700, 0x2000800, 0x2000900, 0x2000A00, 0x2000B00, 0x2000C00, 0x2000D00, 0x2000E00, 0x3000600 };
        /// <summary>
        /// Parallel to CH1_REG_DATA and indexed by _ch2_dB_index; these values fill the low byte
        /// positions of the combined word.
        /// </summary>
        public static readonly uint[] CH2_REG_DATA = { 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 131078, 131079, 131080, 131081, 131082, 131083, 131084, 131085, 131086, 196614 };

        /// <summary>
        /// Mutable static switches shared across the process; any code can change them at run time.
        /// </summary>
        public static bool IS_ENABLE_AWTB = true;
        public static bool IS_ENABLE_DELAY_SCALAR = true;
        public static bool IS_ENABLE_MUSIC_COMPENSATE = true;
        public static bool IS_ENABLE_POLE_ZERO = true;
        public static bool Is_Enable_Narrow_Band_FFT_large_data = false;
        public static bool Is_Enable_RD_VERSION = false;
        public static bool IS_ENABLE_VIEW_AB_PARAM = false;
        public static bool IS_ENABLE_AI_FB = false;
        /// <summary>
        /// Built eagerly when the class is first touched; this is the only instance that exists.
        /// </summary>
        private static AncOption2020 _option = new AncOption2020();

        // --- folder setting

        public string folder_matlab = "FF_wireless_exe_v6\\";
        /// <summary>
        /// Tool paths are relative, so they resolve against the process's current directory unless
        /// folder_matlab is made absolute.
        /// </summary>
        public string ANC_FF_tool_279_202k_exe { get { return folder_matlab + "ANC_FF_tool_279_202k_exe_v6.exe"; } }
        public string ANC_FF_tool_281_202k_exe { get { return folder_matlab + "ANC_FF_tool_281_202k_exe_v7.exe"; } }
        public string Add_natch_remove_biquad_exe { get { return folder_matlab + "Add_natch_remove_biquad_v3.exe"; } }
        public string Add_natch_remove_biquad_exe_281 { get { return folder_matlab + "Add_natch_remove_biquad_281_v2.exe"; } }
        public string output_response_exe { get { return folder_matlab + "output_response.exe"; } }

        /// <summary>
        /// Every derived folder ends in a backslash, so file names can be appended with plain
        /// string concatenation.
        /// </summary>
        public string folder_matlab_mat { get { return folder_matlab + "mat\\"; } }
        public string folder_wav_noise { get { return folder_matlab + "wav_noise\\"; } }
        /// <summary>
        /// folder_wav and folder_result follow folder_working rather than folder_matlab, so they
        /// move when changeWorkingFolder runs.
        /// </summary>
        public string folder_wav { get { return folder_working + "wav\\"; } }
        public string folder_result { get { return folder_working + "result\\"; } }

        // ---

        public string filename_white_noise_15sec = "WhiteNoise_silence.wav";
        public string filename_narrow_band_wave = "narrow_band_wave.wav";
        public string filename_narrow_band_wave_test_mode = "narrow_band_wave_test_mode.wav";
        public string filename_sweep_tone_wave = "sweep_tone_wave.wav";
        public string filename_IIR_ADC_010b_DAC_0x14 = "IIR_ADC_010b_DAC_0x14.anc";
        public string filename_IIR_ADC_010b_DAC_0x14_279 = "IIR_ADC_010b_DAC_0x14_279.anc";
        public string filename_IIR_ADC_010b_DAC_0x14_281 = "IIR_ADC_010b_DAC_0x14_281.anc";
        /// <summary>
        /// Relative default, used until changeWorkingFolder sets an absolute directory that ends in
        /// a backslash.
        /// </summary>
        public string folder_working = "ANC_project\\";
        public string filename_anc_coef_v4 = "IIR_ADC_010b_DAC_0x14_out.anc";
        public string filename_acn_coef_notch = "IIR_ADC_010b_DAC_0x14_out_with_Notch.anc";
        public string filename_simulation_anc_curve = "Simulation ANC Curve(dB).txt";
        public string filename_phase_response_iir = "Phase_Response_IIR.txt";
        public string filename_magnitude_response_iir = "Magnitude_Response_IIR.txt";
        public string filename_result_state1_minimum_phase = "State 1(Minimum Phase).txt";
        public string filename_result_state2_align_signals = "State 2(Align Signals).txt";
        public string filename_result_state3_stimulate_earphone = "State 3(Stimulate earphone).txt";
        public string filename_test_w_in_wav = "test_w_in.wav";
        public string filename_test_w_out_wav = "test_w_out.wav";
        public string filename_magnitude_response_fir = "Magnitude_Response_FIR.txt";
        public string filename_phase_response_fir = "Phase_Response_FIR.txt";

        /// <summary>
        /// ANC ON OFF
        /// </summary>

        public string filename_ANC_OFF_1_Pink = "ANC_OFF_1_Pink.wav";
        public string filename_ANC_OFF_2_Pink = "ANC_OFF_2_Pink.wav";
        public string filename_ANC_ON_1_Pink = "ANC_ON_1_Pink.wav";
        public string filename_ANC_ON_2_Pink = "ANC_ON_2_Pink.wav";

        public string filename_ANC_OFF_1_White = "ANC_OFF_1_White.wav";
        public string filename_ANC_OFF_2_White = "ANC_OFF_2_White.wav";
        public string filename_ANC_ON_1_White = "ANC_ON_1_White.wav";
        public string filename_ANC_ON_2_White = "ANC_ON_2_White.wav";

        public string filename_TEST_ANC_OFF_1_White = "TEST_ANC_OFF_1_White.wav";
        public string filename_TEST_ANC_OFF_2_White = "TEST_ANC_OFF_2_White.wav";
        public string filename_TEST_ANC_ON_1_White = "TEST_ANC_ON_1_White.wav";
        public string filename_TEST_ANC_ON_2_White = "TEST_ANC_ON_2_White.wav";

        public string filename_TEST_ANC_OFF_White_Output = "TEST_ANC_OFF_White_Output.txt";
        public string filename_TEST_ANC_ON_White_Output = "TEST_ANC_ON_White_Output.txt";
        /// <summary>
        /// WearTest macro Wav name
        /// </summary>
        public string WT_ch1filename = "S_out.wav";
        public string WT_ch2filename = "WEAR_TEST_2.wav";

        /// <summary>
        /// 耳內活耳外，測試判斷流程的資料，放到output_folder
        /// </summary>

        public string WT_S_out = "S_out.txt";
        // ---

        public string filename_magnitude_target_curve = "target_magnitude.txt";
        public string filename_phase_target_curve = "target_phase.txt";

        /// <summary>
        /// FB tuning
        /// 系統會自動刪除 Result Folder 裡面的檔案
        /// 故現在都寫在 Wav Folder。
        /// </summary>

        public string filename_FB_P_P_ANC_OFF_1_Ear = "P_ANC_OFF_1_Ear.wav";
        public string filename_FB_P_P_ANC_OFF_2_Error = "P_ANC_OFF_2_Error.wav";
        public string filename_FB_P_P_ANC_ON_1_Ear = "P_ANC_ON_1_Ear.wav";
        public string filename_FB_P_P_ANC_ON_2_Error = "P_ANC_ON_2_Error.wav";


        public string filename_FB_Sear_REC1_Ear = "Sear_REC1_Ear.wav";
        public string filename_FB_Sear_REC2_LineIn = "Sear_REC2_LineIn.wav";

        public string filename_FB_Serr_REC1_Ear = "Serr_REC1_Ear.wav";
        public string filename_FB_Serr_REC2_LineIn = "Serr_REC2_LineIn.wav";

        public string filename_FB_Spress_REC1_Ear = "Spress_REC1_Ear.wav";
        public string filename_FB_Spress_REC2_LineIn = "Spress_REC2_LineIn.wav";

        /// <summary>
        /// Created once with the singleton and not reassigned in this class, so every caller sees
        /// the same project file.
        /// </summary>
        private AncProjectFile _projectFile = new AncProjectFile();
        private AncDutUtil.AncDutInfo _info = new AncDutUtil.AncDutInfo();

        public AncDutUtil.AncDutInfo AncDutInfo { get { return _info; } }
        public AncProjectFile ProjectFile { get { return _projectFile; } }

        /// <summary>
        /// Indexes into CH1_REG_DATA and CH2_REG_DATA. Each must stay in 0..30, or applyMicGain
        /// throws IndexOutOfRangeException.
        /// </summary>
        public int _ch1_dB_index = 20;
        public int _ch2_dB_index = 20;

        private AncOption2020() { }
        public static AncOption2020 getAncOption2020() { return _option; }

        /// <summary>
        /// Combines the two channel entries into one word and writes it with an all-ones mask. With
        /// both indexes at the default 20, the result is 0x1A00 | 26 = 0x1A1A.
        /// </summary>
        public void applyMicGain(DeviceObj dev)
        {
            uint reg_15300 = CH1_REG_DATA[_ch1_dB_index] | CH2_REG_DATA[_ch2_dB_index];
            dev.common_write_register(0x4001CC10, reg_15300, uint.MaxValue, 2000);
        }

        /// <summary>
        /// Auto-property with no logic; it is false until a caller sets it.
        /// </summary>
        public bool IsNeedReloadTargetCurve { set; get; }

        /// <summary>
        /// Takes a file path, not a folder: the file's parent directory becomes the working folder.
        /// A path such as dir\\proj.anc gives dir\\ with the backslash added. The wav and result
        /// subfolders are then created under it.
        /// </summary>
        public void changeWorkingFolder(string fn)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(fn);
            _option.folder_working = fi.Directory.FullName;
            if (!_option.folder_working.EndsWith("\\"))
                _option.folder_working = _option.folder_working + "\\";

            createProjectSubFolder();
        }

        /// <summary>
        /// Creates the working folder and its wav and result subfolders if they are missing.
        /// folder_wav and folder_result are read after folder_working is set, so they point inside
        /// the new folder.
        /// </summary>
        private void createProjectSubFolder()
        {
            if (!System.IO.Directory.Exists(folder_working))
            {
                System.IO.Directory.CreateDirectory(folder_working);
            }
            if (!System.IO.Directory.Exists(folder_wav))
            {
                System.IO.Directory.CreateDirectory(folder_wav);
            }
            if (!System.IO.Directory.Exists(folder_result))
            {
                System.IO.Directory.CreateDirectory(folder_result);
            }
        }

        /// <summary>
        /// Removes the previous wear-test channel-1 file so that check_wear_test_output can succeed
        /// only on a file written after this call.
        /// </summary>
        public void delete_wear_test_output()
        {
            string fn_ch1 = folder_wav + WT_ch1filename;
            if (File.Exists(fn_ch1))
            {
                File.Delete(fn_ch1);
            }
        }

        /// <summary>
        /// Throws when the channel-1 wear-test wav is absent from folder_wav; it returns nothing on
        /// success.
        /// </summary>
        public void check_wear_test_output()
        {
            if (!File.Exists(folder_wav + WT_ch1filename))
            {
                throw new Exception(WT_ch1filename + " not found");
            }

        }

        /// <summary>
        /// Confirms that the coefficient file and both test wavs exist in the result folder, then
        /// returns the ANC_L0 entry of the coefficient file as an int. A missing key or bad value
        /// is logged, and the caller gets only a generic "error" exception.
        /// </summary>
        public int check_add_natch_remove_biquad_exe()
        {

            if (!File.Exists(folder_result + filename_anc_coef_v4))
            {
                throw new Exception(filename_anc_coef_v4 + " not found");
            }
            if (!File.Exists(folder_result + filename_test_w_in_wav))
            {
                throw new Exception(filename_test_w_in_wav + " not found");
            }
            if (!File.Exists(folder_result + filename_test_w_out_wav))
            {
                throw new Exception(filename_test_w_out_wav + " not found");
            }
            try
            {

                // Utils.toDic maps the file's lines to key/value pairs, and the indexer throws
                // when ANC_L0 is absent, which lands in the catch below.
                return (int)Utils.toUInt32(Utils.toDic(File.ReadAllLines(folder_result + filename_anc_coef_v4))["ANC_L0"]);
            }
            catch (Exception excep)
            {

                LogBinMsg.getLog().writeError(excep);
                throw new Exception(filename_anc_coef_v4 + " error");
            }

        }


        /// <summary>
        /// Deletes the notch coefficient file and the simulation curve, skipping any that are
        /// absent, so outputs from an earlier run cannot pass for new ones.
        /// </summary>
        public void delete_for_add_natch_remove_biquad_exe()
        {
            foreach (string each in new string[] { filename_acn_coef_notch, filename_simulation_anc_curve })
            {
                string file = folder_result + each;
                if (File.Exists(file)) { File.Delete(file); }
            }
        }

        public void check_plot_biquad()
        {

        }

        /// <summary>
        /// Deletes every file matching Biquad_*_Magnitude_Response.txt in the result folder.
        /// Directory.GetFiles throws if that folder does not exist.
        /// </summary>
        public void deleteBiquad_Magnitude_Response()
        {
            string[] files = Directory.GetFiles(folder_result, "Biquad_*_Magnitude_Response.txt");
            foreach (string each in files)
            {
                File.Delete(each);
            }
        }

        /// <summary>
        /// Builds hear-through coefficient bytes from the manual HT design at the HT sample rate,
        /// and throws when the project has no such design.
        /// </summary>
        public List<Byte[]> getCOEF_FILTER_DESIGN_HT()
        {
            List<Byte[]> a = new List<byte[]>();

            FilterCoefs filterCoef = _option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_HT);
            if (filterCoef == null) { throw new Exception("NO any HearThough filter design"); }
            EQ_Data eqData = filterCoef.to_EQ_Data(_option.ProjectFile.SampleRateHT);
            // An EQ_ANC is built from eqData only when eqData.coef is null, and it runs before
            // getCoefAnc reads eqData. The constructed object itself is not stored.
            if (eqData.coef == null) { new EQ_ANC(eqData, filterCoef.Inverted, false, ANCType.HT, AncDutUtil.CurrentICType); }

            a.AddRange(eqData.getCoefAnc(AncDutUtil.CurrentICType, ANCType.HT));
            return a;
        }

        /// <summary>
        /// Same flow as getCOEF_FILTER_DESIGN_HT, but it uses the music design and SampleRateMusic.
        /// </summary>
        public List<Byte[]> getCOEF_FILTER_DESIGN_music()
        {
            List<Byte[]> a = new List<byte[]>();

            FilterCoefs filterCoef = _option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_MUSIC);
            if (filterCoef == null) { throw new Exception("NO any Music filter design"); }
            EQ_Data eqData = filterCoef.to_EQ_Data(_option.ProjectFile.SampleRateMusic);
            if (eqData.coef == null) { new EQ_ANC(eqData, filterCoef.Inverted, false, ANCType.Music, AncDutUtil.CurrentICType); }

            a.AddRange(eqData.getCoefAnc(AncDutUtil.CurrentICType, ANCType.Music));
            return a;
        }

        /// <summary>
        /// Appends FF bytes first and FB bytes second, so callers can rely on that order. FF and FB
        /// both use ProjectFile.SampleRate. Either requested design that is missing throws.
        /// </summary>
        public List<Byte[]> getCOEF_FILTER_DESIGN(Boolean hasFF, Boolean hasFB)
        {
            List<Byte[]> a = new List<byte[]>();

            if (hasFF)
            {
                FilterCoefs filterCoef = _option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FF);
                if (filterCoef == null) { throw new Exception("NO any FF filter design"); }
                EQ_Data eqData = filterCoef.to_EQ_Data(_option.ProjectFile.SampleRate);
                if (eqData.coef == null) { new EQ_ANC(eqData, filterCoef.Inverted, false, ANCType.FF, AncDutUtil.CurrentICType); }

                a.AddRange(eqData.getCoefAnc(AncDutUtil.CurrentICType, ANCType.FF));

                // On PRU281 and PRU327 a global gain above 36 dB is rejected, while exactly 36
                // passes. The check runs after the bytes are appended, so a throw discards the
                // whole list.
                if (AncDutUtil.CurrentICType == ICType.PRU281
                    || AncDutUtil.CurrentICType == ICType.PRU327)
                {

                    if (filterCoef.GlobalGain > 36)
                        throw new Exception("FF Global Gain can not greater than 36 dB");
                }

            }
            if (hasFB)
            {
                FilterCoefs filterCoef = _option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FB);
                if (filterCoef == null) { throw new Exception("NO any FB filter design"); }
                EQ_Data eqData = filterCoef.to_EQ_Data(_option.ProjectFile.SampleRate);
                if (eqData.coef == null) { new EQ_ANC(eqData, filterCoef.Inverted, false, ANCType.FB, AncDutUtil.CurrentICType); }

                a.AddRange(eqData.getCoefAnc(AncDutUtil.CurrentICType, ANCType.FB));

                if (AncDutUtil.CurrentICType == ICType.PRU281
                    || AncDutUtil.CurrentICType == ICType.PRU327)
                {
                    if (filterCoef.GlobalGain > 36)
                        throw new Exception("FB Global Gain can not greater than 36 dB");
                }

            }
            return a;
        }

        /// <summary>
        /// Prefers the newer of the two coefficient files in the result folder. When neither
        /// exists, it falls back to the AI-tuning text stored in the project file and throws if
        /// that is absent too.
        /// </summary>
        public List<Byte[]> getCOEF_AI_TUNING(Boolean hasFF, Boolean hasFB)
        {
            List<Byte[]> rt = new List<byte[]>();
            string file = getCOEF_AI_Filename();
            if (file != null)
            {//Load from file
                rt.AddRange(toVal(File.ReadAllLines(file), hasFF, hasFB));
                return rt;
            }

            //Load from Project FIle
            string data = _projectFile.getTextFileData(AncProjectFile.KEY_FILTER_AI_TUNING);
            if (data == null) { throw new Exception("AI ANC coefficient Not Found"); }
            // The stored text is split on '\n' only, so each line keeps any '\r' that preceded the
            // newline.
            rt.AddRange(toVal(data.Split(new char[] { '\n' }), hasFF, hasFB));

            return rt;
        }

        /// <summary>
        /// Reads from the same sources in the same order as getCOEF_AI_TUNING, but returns the raw
        /// lines and gives null instead of throwing when nothing is found.
        /// </summary>
        public string[] getTEXT_AI_TUNING()
        {

            string file = getCOEF_AI_Filename();
            if (file != null)
            {//Load from file
                return File.ReadAllLines(file);
            }

            //Load from Project FIle
            string data = _projectFile.getTextFileData(AncProjectFile.KEY_FILTER_AI_TUNING);
            if (data != null)
            {
                return data.Split(new char[] { '\n' });
            }

            return null;
        }

        /// <summary>
        /// The candidates are the plain and the notch coefficient files in the result folder.
        /// Returns null when neither exists, which sends callers to the project-file text.
        /// </summary>
        public string getCOEF_AI_Filename()
        {
            string[] filename = { filename_anc_coef_v4, filename_acn_coef_notch };
            List<FileInfo> s = new List<FileInfo>();
            foreach (string fn in filename)
            {
                string file = folder_result + fn;
                if (File.Exists(file))
                {
                    s.Add(new System.IO.FileInfo(file));
                }
            }

            if (s.Count == 0)
            {
                return null;
            }
            // The list is sorted by LastWriteTime, newest first, so the coefficient file written
            // most recently wins. Access time plays no part in the choice.
            s.Sort((x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime));
            return s[0].FullName;

        }

        /// <summary>
        /// Parses key/value lines into 54 entries, ANC_L0 through ANC_L53, each packed as four
        /// bytes. A missing key throws with its name, for example "ANC_L7 not_found".
        /// </summary>
        private List<Byte[]> toVal(String[] lines, Boolean hasFF, Boolean hasFB)
        {
            Dictionary<String, String> r = Utils.toDic(lines);

            List<byte[]> values = new List<byte[]>();
            if (hasFF)
            {
                for (Int32 i = 0; i < 54; i++)
                {
                    string key = "ANC_L" + i;
                    if (!r.ContainsKey(key)) { throw new Exception(key + " not_found"); }
                    // BitConverter uses machine byte order. On a little-endian host, 0x12345678
                    // becomes 78 56 34 12, and clearing index 3 leaves 78 56 34 00, the low 24
                    // bits.
                    byte[] val = BitConverter.GetBytes(Utils.toUInt32(r[key]));
                    val[3] = 0;
                    values.Add(val);
                }

                // On PRU281 the first byte of entry 2 moves into the cleared top byte of entry 1
                // and is then zeroed. If entry 2 starts with 0xAB, entry 1 ends with 0xAB and
                // entry 2 starts with 0.
                if (AncDutUtil.CurrentICType == ICType.PRU281)
                {
                    values[1][3] = values[2][0];
                    values[2][0] = 0;
                }
            }

            // Requesting FB always throws, even after the FF entries have been built, so only
            // FF-only calls return a list.
            if (hasFB)
            {
                throw new Exception("AI_FB_not_support");
            }

            return values;
        }

        /// <summary>
        /// Deletes the ten known result files from the result folder and ignores any that are
        /// absent.
        /// </summary>
        public void deleteResultFile()
        {
            foreach (string each in new string[] {
            filename_anc_coef_v4,
           filename_acn_coef_notch,
           filename_simulation_anc_curve,
           filename_phase_response_iir ,
           filename_magnitude_response_iir,
           filename_result_state1_minimum_phase,
           filename_result_state2_align_signals,
          filename_result_state3_stimulate_earphone,
          filename_phase_response_fir,
          filename_magnitude_response_fir
            })
            {
                string file = folder_result + each;
                if (File.Exists(file)) { File.Delete(file); }
            }
        }

        /// <summary>
        /// File.ReadAllText throws if the State 1 file is missing. Lower-casing makes the match
        /// case-insensitive, so "FAIL" or "Failed" counts. null means no failure was found.
        /// </summary>
        public string getState1Result()
        {
            string r = System.IO.File.ReadAllText(folder_result + filename_result_state1_minimum_phase);
            if (r.ToLower().IndexOf("fail") != -1)
            {
                return "State 1(Minimum Phase) : " + r;
            }
            return null;
        }
        /// <summary>
        /// Same check as getState1Result, applied to the State 2 file.
        /// </summary>
        public string getState2Result()
        {
            string r = System.IO.File.ReadAllText(folder_result + filename_result_state2_align_signals);
            if (r.ToLower().IndexOf("fail") != -1)
            {
                return "State 2(Align Signals) : " + r;
            }
            return null;
        }

        /// <summary>
        /// Looks for "warning" rather than "fail". A match returns the text after a line break, and
        /// null means no warning was found.
        /// </summary>
        public string getState3Result()
        {
            string r = System.IO.File.ReadAllText(folder_result + filename_result_state3_stimulate_earphone);
            if (r.ToLower().IndexOf("warning") != -1)
            {
                return "State 3(Stimulate earphone) : \r\n" + r;
            }
            return null;
        }

        /// <summary>
        /// Checks the coefficient file first, then the three curve files, and throws naming the
        /// first one missing.
        /// </summary>
        public void checkResultFile()
        {


            if (!File.Exists(folder_result + filename_anc_coef_v4))
            {
                throw new Exception("file_not_found : " + filename_anc_coef_v4);
            }

            foreach (string each in new string[] {
           filename_simulation_anc_curve,
           filename_phase_response_iir,
           filename_magnitude_response_iir                     
            })
            {
                if (!File.Exists(folder_result + each))
                {
                    throw new Exception("file_not_found : " + each);
                }

            }
        }


        /// <summary>
        /// Requires all eight pink and white ANC on/off recordings to exist and be non-empty. It
        /// then copies the IC-specific .anc template into folder_wav under a common name.
        /// </summary>
        public void checkWavFileReady()
        {
            foreach (string each in new string[] {
                        filename_ANC_OFF_1_Pink,
                        filename_ANC_OFF_2_Pink,
                        filename_ANC_ON_1_Pink,
                        filename_ANC_ON_2_Pink,
                        filename_ANC_OFF_1_White,
                        filename_ANC_OFF_2_White,
                        filename_ANC_ON_1_White,
                        filename_ANC_ON_2_White })
            {
                string file = folder_wav + each;
                if (!File.Exists(file))
                {
                    throw new Exception("file_not_found : " + each);
                }

                if (new FileInfo(file).Length == 0)
                {
                    throw new Exception("file_empty : " + each);
                }

            }

            string src = folder_matlab + filename_IIR_ADC_010b_DAC_0x14_279;
            // Only PRU281 gets the 281 template; every other IC type, PRU327 included, gets the
            // 279 one.
            if (AncDutUtil.CurrentICType == ICType.PRU281)
            {
                src = folder_matlab + filename_IIR_ADC_010b_DAC_0x14_281;
            }
            string dc = folder_wav + filename_IIR_ADC_010b_DAC_0x14;
            // File.Copy without overwrite throws if the target exists, so any earlier copy is
            // deleted first.
            if (File.Exists(dc))
            {
                File.Delete(dc);
            }
            File.Copy(src, dc);


        }

        /// <summary>
        /// Reads the template from folder_matlab, not the copy in folder_wav, and reports its FF
        /// global gain with the raw value in hex. A raw value of 31, for example, appears as
        /// "(0x1F)".
        /// </summary>
        public string getInitFileGlobalGain()
        {
            string fn = folder_matlab + filename_IIR_ADC_010b_DAC_0x14;
            if (!File.Exists(fn))
            {
                throw new Exception("file_not_found : " + fn);
            }

            ANC_File file = new ANC_File(fn, AncDutUtil.CurrentICType, false);
            return file.FF.GlobalGain.ToString() + " (0x" + file.FF.GlobalGainInt.ToString("X") + ")";


        }

    }
}
