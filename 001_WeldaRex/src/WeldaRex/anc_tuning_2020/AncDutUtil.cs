/*
 * Reads a device's ANC settings from flash into a shared info object, builds ANC filter
 * coefficient tables, and sends them to the device either as live DSP table writes or as a
 * rewritten DSP_PARAM flash image. The chip family comes from the project file through
 * CurrentICType, and it decides the coefficient width, the byte masking, the 281 split of entry 1
 * into entries 1 and 2, and the 327 two-byte repacking. Tables are built FF first and FB second,
 * each from getCoef, the project filters or the AI coefficients, and then passed to applyAncTable
 * or writeFlashAncTable. When a SPP or AWSPP link reports GRS_L or GRS_R, each write path hands
 * over and writes the same data again. The control commands at the end adjust delay, magnitude,
 * phase and mute, either by DSP command or by masked register writes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using WeldaRex.enum_struct;
using WeldaRex.anc_tuning_2020.anc_prj;
using WeldaRex.ota_rd;
using WeldaRex.anc_tuning_2020.manual;
using WeldaRex.eq_tuning.filter;
using WeldaRex.audio_tuning;

namespace WeldaRex.anc_tuning_2020
{
    /// <summary>
    /// Static helpers only; all chip-dependent choices go through the static CurrentICType, which
    /// reads the shared AncOption2020 project file on every access.
    /// </summary>
    public class AncDutUtil
    {
        /// <summary>
        /// These five values are the positions of the matching labels in ALL_COEF_FROM, so index 1
        /// is the AI tuning choice; NO_AI_COEF_FROM drops that label and its indexes no longer line
        /// up with these constants.
        /// </summary>
        public const int COEF_FROM_FILTER_DESIGN = 0;
        public const int COEF_FROM_AI_TUNING = 1;
        public const int COEF_FROM_OFF = 2;
        public const int COEF_FROM_ALL_PASS = 3;
        public const int COEF_FROM_ALL_PASS_INVERTED = 4;

        /// <summary>
        /// Shared logger used by the apply paths; the flash and handover paths write to the console
        /// instead.
        /// </summary>
        private static LogBinMsg _log = LogBinMsg.getLog();

        #region information
        /// <summary>
        /// Snapshot of the device's ANC configuration, filled by loadAncDutInfo from the DSP_PARAM
        /// and CUST_DEFAULT flash images, or built from packed register words by getMicGain; the
        /// getters turn the raw codes into display text for the current chip.
        /// </summary>
        public class AncDutInfo
        {
            /// <summary>
            /// Both codes start at -1, which matches no branch in their text getters, so before a
            /// load they read as "Unknown".
            /// </summary>
            public int anc_mic_channel = -1;
            public int ptp_codec_active = -1;

            /// <summary>
            /// Values 1 to 4 mean an FB microphone is present (see hasFB); 0 means FF only.
            /// </summary>
            public int ANCHybridType;
            public int ANCMicGain_L;
            public int ANCMicGain_R;
            public int ANCMicBoost_L;
            public int ANCMicBoost_R;

            public int ANC_L1;
            public int ANC_L2;
            public int ANC_R1;
            public int ANC_R2;

            public int ANCIIR_Para_Arch_En;
            public int ANCSampleRate;
            public int HTSampleRate;

            public int AncFitSysOfs;
            /// <summary>
            /// Parsed DSP_PARAM image; IsLoaded and the global-gain getters depend on it, and the
            /// gain getters dereference it without a null check.
            /// </summary>
            public DSP_Param_Image dpi;
            public string grs_status;
            /// <summary>
            /// Entries of the form label=number, separated by semicolons, turned into a dictionary
            /// by Utils.enumToDic and looked up by the register value as text; used only for
            /// PRU279.
            /// </summary>
            private const string ANCMicGain_Enum = "-6dB=0;-5dB=1;-4dB=2;-3dB=3;-2dB=4;-1dB=5;0dB=6;1dB=7;2dB=8;3dB=9;4dB=10;5dB=11;6dB=12;7dB=13;8dB=14;9dB=15;10dB=16;11dB=17;12dB=18;13dB=19;14dB=20;15dB=21;16dB=22;17dB=23;18dB=24;19dB=25;20dB=26;21dB=27;22dB=28;23dB=29;24dB=30;24.6dB=31";
            private const string ANCMicBoost_Enum = "0dB=0;9dB=1;21dB=2;30dB=3";

            #region getter
            /// <summary>
            /// Loaded means the DSP image is held; assigning false drops it, while assigning true
            /// does nothing, so only a new load can set it again.
            /// </summary>
            public bool IsLoaded
            {
                get { return dpi != null; }
                set
                {
                    if (!value)
                    {
                        dpi = null;
                    }
                }
            }

            /// <summary>
            /// Needs a loaded image first; with no image it reports no FB even if ANCHybridType
            /// still holds an old value.
            /// </summary>
            public bool hasFB()
            {
                if (!IsLoaded)
                {
                    return false;
                }
                return ANCHybridType == 1 ||
                        ANCHybridType == 2 ||
                        ANCHybridType == 3 ||
                        ANCHybridType == 4;
            }
            /// <summary>
            /// Codes 1 and 2 map to opposite microphones on PRU281 and PRU279, so the same number
            /// shows a different active microphone per chip; PRU327 always gives "Unknown".
            /// </summary>
            public string get_ANC_MIC_Channel()
            {
                if (CurrentICType == ICType.PRU281)
                {
                    if (anc_mic_channel == 0)
                    {
                        return "(MIC_PRI, MIC_SEC)->(On, On)";
                    }
                    else if (anc_mic_channel == 1)
                    {
                        return "(MIC_PRI, MIC_SEC)->(On, Off)";
                    }
                    else if (anc_mic_channel == 2)
                    {
                        return "(MIC_PRI, MIC_SEC)->(Off, On)";
                    }
                    else if (anc_mic_channel == 3)
                    {
                        return "(MIC_PRI, MIC_SEC)->(On, On)SWAP";
                    }
                    return "Unknown";
                }
                else if (CurrentICType == ICType.PRU279)
                {
                    if (anc_mic_channel == 0)
                    {
                        return "(MIC1, MIC2)->(On, On)";
                    }
                    else if (anc_mic_channel == 1)
                    {
                        return "(MIC1, MIC2)->(Off, On)";
                    }
                    else if (anc_mic_channel == 2)
                    {
                        return "(MIC1, MIC2)->(On, Off)";
                    }
                    else if (anc_mic_channel == 3)
                    {
                        return "(MIC1, MIC2)->(On, On) SWAP";
                    }
                    return "Unknown";
                }
                else
                {
                    return "Unknown";
                }
            }

            /// <summary>
            /// PRU281 gain is three decibels per step, so a code of 4 shows "12dB"; PRU279 uses the
            /// table lookup and shows empty text for a code not in the table; PRU327 shows
            /// "not_implement".
            /// </summary>
            private string get_ANCMicGain_PostAMP(int val)
            {
                if (CurrentICType == ICType.PRU281)
                {
                    return (val * 3).ToString() + "dB";
                }
                else if (CurrentICType == ICType.PRU279)
                {
                    Dictionary<string, string> dic = Utils.enumToDic(ANCMicGain_Enum);
                    if (dic.ContainsKey(val.ToString()))
                    {
                        return dic[val.ToString()];
                    }
                }
                else
                {
                    return "not_implement";
                }
                return "";
            }
            /// <summary>
            /// Pre-amp boost text exists only for PRU279; on other chips, or for a code not in the
            /// boost table, the result is empty.
            /// </summary>
            private string get_ANCMicBoost_PreAMP(int val)
            {
                if (CurrentICType != ICType.PRU279)
                {
                    return "";
                }
                Dictionary<string, string> dic = Utils.enumToDic(ANCMicBoost_Enum);
                if (dic.ContainsKey(val.ToString()))
                {
                    return dic[val.ToString()];
                }
                return "";
            }
            /// <summary>
            /// Decides whether FF reads the R gain fields and FB the L fields. PRU281 never swaps.
            /// Hybrid type 2 and channel code 3 each swap, and together they cancel: type 2 with
            /// channel 3 gives false, type 2 with channel 0 gives true, type 1 with channel 3 gives
            /// true.
            /// </summary>
            private bool isSwapMIC()
            {
                if (CurrentICType == ICType.PRU281)
                {
                    return false;
                }
                if (ANCHybridType == 2 && anc_mic_channel == 3)
                {
                    return false;
                }
                if (ANCHybridType == 2)
                {
                    return true;
                }
                if (anc_mic_channel == 3)
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// FF normally reads the L fields and FB the R fields; isSwapMIC reverses both, so FF
            /// and FB never read the same side.
            /// </summary>
            public string get_FF_MIC_Gain_pre()
            {
                return get_ANCMicBoost_PreAMP(isSwapMIC() ? this.ANCMicBoost_R : this.ANCMicBoost_L);
            }

            public string get_FF_MIC_Gain_post()
            {
                return get_ANCMicGain_PostAMP(isSwapMIC() ? this.ANCMicGain_R : this.ANCMicGain_L);
            }

            /// <summary>
            /// An FF-only device (type 0) has no FB microphone, so both FB gain texts are empty.
            /// </summary>
            public string get_FB_MIC_Gain_pre()
            {
                if (ANCHybridType==0)
                {
                    return "";
                }
                return get_ANCMicBoost_PreAMP(isSwapMIC() ? this.ANCMicBoost_L : this.ANCMicBoost_R);
            }

            public string get_FB_MIC_Gain_post()
            {
                if (ANCHybridType == 0)
                {
                    return "";
                }
                return get_ANCMicGain_PostAMP(isSwapMIC() ? this.ANCMicGain_L : this.ANCMicGain_R);
            }

            /// <summary>
            /// Unlike the other text getters, this mapping does not depend on the chip type.
            /// </summary>
            public string get_PTP_Codec_Active()
            {
                if (ptp_codec_active == 0)
                {
                    return "Pin Out(SPK1, SPK2)->(On, On)";
                }
                else if (ptp_codec_active == 1)
                {
                    return "Pin Out(SPK1, SPK2)->(Off, On)";
                }
                else if (ptp_codec_active == 2)
                {
                    return "Pin Out(SPK1, SPK2)->(On, Off)";
                }
                else if (ptp_codec_active == 3)
                {
                    return "Pin Out(SPK1, SPK2)->(Off, Off)";
                }
                return "Unknown";
            }

            /// <summary>
            /// PRU281 shows types 1 and 2 with the same hybrid text; types 3 and 4, which hasFB
            /// also counts as FB, are named only on PRU279.
            /// </summary>
            public string getANCHybridType()
            {
                if (CurrentICType == ICType.PRU281)
                {
                    if (this.ANCHybridType == 0)
                    {
                        return "FF ONLY (MIC_PRI FF)";
                    }
                    else if (this.ANCHybridType == 1 || this.ANCHybridType == 2)
                    {
                        return "Hybrid (MIC_PRI FF, MIC_SEC FB)";
                    }
                    else
                    {
                        return "Unknow";
                    }
                }
                else if (CurrentICType == ICType.PRU279)
                {
                    if (this.ANCHybridType == 0)
                    {
                        return "FF ONLY";
                    }
                    else if (this.ANCHybridType == 1)
                    {
                        return "Hybrid,(MIC2 FF, MIC1 FB)";
                    }
                    else if (this.ANCHybridType == 2)
                    {
                        return "Hybrid,(MIC1 FF, MIC2 FB)";
                    }
                    else if (this.ANCHybridType == 3)
                    {
                        return "Hybrid,(DMIC FF, MIC1 FB)";
                    }
                    else if (this.ANCHybridType == 4)
                    {
                        return "Hybrid,(DMIC FF, MIC2 FB)";
                    }
                    else
                    {
                        return "Unknow";
                    }
                }
                else
                {
                    return "Unknow";
                }
            }
            #endregion


            #region callback from remote

            /// <summary>
            /// Unpacks two register words into a new info object with no DSP image. Gain_L is bits
            /// 0-7 of ch2_val and Boost_L bits 16-23; Gain_R is bits 8-15 of ch1_val and Boost_R
            /// bits 24-31. For example ch1_val 0x02000600 gives Gain_R 6 and Boost_R 2.
            /// </summary>
            public static AncDutInfo getMicGain(uint ch1_val, uint ch2_val)
            {
                AncDutInfo info = new AncDutInfo();
                info.ANCMicGain_L = (int)(ch2_val & 0xFFu);
                info.ANCMicGain_R = (int)(ch1_val >> 8 & 0xFFu);

                info.ANCMicBoost_L = (int)(ch2_val >> 16 & 0xFFu);
                info.ANCMicBoost_R = (int)(ch1_val >> 24 & 0xFFu);
                return info;
            }
            /// <summary>
            /// True only when all four gain and boost codes are zero, as in a fresh object or
            /// register words with none of these fields set.
            /// </summary>
            public bool isMicGainEmpty()
            {
                return ANCMicGain_L == 0 && ANCMicGain_R == 0 &&
                    ANCMicBoost_L == 0 && ANCMicBoost_R == 0;
            }
            /// <summary>
            /// Inverse of the ch1_val unpacking in getMicGain: Boost_R 2 and Gain_R 6 give
            /// 0x02000600, and getMicGain on that value gives back the same two codes.
            /// </summary>
            public uint getMic1Gain()
            {
                return (uint)((ANCMicBoost_R & 0xFF) << 24 |
                                (ANCMicGain_R & 0xFF) << 8);
            }
            /// <summary>
            /// Inverse of the ch2_val unpacking: Boost_L in bits 16-23, Gain_L in bits 0-7, so
            /// Boost_L 1 and Gain_L 12 give 0x0001000C.
            /// </summary>
            public uint getMic2Gain()
            {
                return (uint)((ANCMicBoost_L & 0xFF) << 16 |
                            ANCMicGain_L & 0xFF);
            }
            /// <summary>
            /// Always reads the first coefficient set of ANC_0, whatever scenario is selected;
            /// coefficient values 1 and 2 go to EQ_ANC.toGlobalGaindB, and value 1 is also shown in
            /// hex.
            /// </summary>
            public string getGlobalGainFF_Text()
            {
                List<int> vals = dpi.get_EQ_Data(audio_tuning.AudioParams.ParamGroup.ANC_0)[0].getCoefInt();
                bool isGlobalLeft = false;
                return EQ_ANC.toGlobalGaindB(vals[1], vals[2], ref isGlobalLeft).ToString() +
                    " (0x" + vals[1].ToString("X") + ")";
            }

            /// <summary>
            /// Picks ANC_0 to ANC_3 by the project's current scenario index, so an index outside 0
            /// to 3 throws; the first coefficient set is FF and the second FB, and values 1 and 2
            /// are converted to decibels.
            /// </summary>
            public double getGlobalGain(bool isFF)
            {
                int index = AncOption2020.getAncOption2020().ProjectFile.CurrentScenarioIndex;
                audio_tuning.AudioParams.ParamGroup[] ps = new audio_tuning.AudioParams.ParamGroup[]
                           {audio_tuning.AudioParams.ParamGroup.ANC_0,
                            audio_tuning.AudioParams.ParamGroup.ANC_1,
                            audio_tuning.AudioParams.ParamGroup.ANC_2,
                            audio_tuning.AudioParams.ParamGroup.ANC_3};
                List<int> vals = dpi.get_EQ_Data(ps[index])[isFF ? 0 : 1].getCoefInt();
                bool isGlobalLeft = false;
                return EQ_ANC.toGlobalGaindB(vals[1], vals[2], ref isGlobalLeft);
            }
            public double getGlobalGainFF()
            {
                return getGlobalGain(true);
            }
            public double getGlobalGainFB()
            {
                return getGlobalGain(false);
            }
            #endregion
        }
        /// <summary>
        /// The getter maps the project's IC_Series_Q_Format text to a chip by its position in
        /// AncProjectFile.IC_Series (0 is PRU279, 1 is PRU281, 2 is PRU327) and throws for any
        /// other text.
        /// </summary>
        public static ICType CurrentICType
        {
            get
            {
                string type = AncOption2020.getAncOption2020().ProjectFile.IC_Series_Q_Format;
                if (type.Equals(AncProjectFile.IC_Series[0]))
                {
                    return ICType.PRU279;
                }
                else if (type.Equals(AncProjectFile.IC_Series[1]))
                {
                    return ICType.PRU281;
                }
                else if (type.Equals(AncProjectFile.IC_Series[2]))
                {
                    return ICType.PRU327;
                }
                else
                {
                    throw new Exception("unknow=" + type);
                }
            }
            // Also replaces the shared SampleRates and SampleRatesHT tables with the chosen chip's
            // tables, so sample-rate choices made after a chip change come from the new chip's
            // lists.
            set
            {
                string type = AncProjectFile.IC_Series[0];
                if (value == ICType.PRU279)
                {
                    type = AncProjectFile.IC_Series[0];
                    AncProjectFile.SampleRates = AncProjectFile.SampleRates_279;
                    AncProjectFile.SampleRatesHT = AncProjectFile.SampleRatesHT_279;
                }
                else if (value == ICType.PRU281)
                {
                    type = AncProjectFile.IC_Series[1];
                    AncProjectFile.SampleRates = AncProjectFile.SampleRates_281;
                    AncProjectFile.SampleRatesHT = AncProjectFile.SampleRatesHT_281;
                }
                else if (value == ICType.PRU327)
                {
                    type = AncProjectFile.IC_Series[2];
                    AncProjectFile.SampleRates = AncProjectFile.SampleRates_327;
                    AncProjectFile.SampleRatesHT = AncProjectFile.SampleRatesHT_327;
                }
                else
                {
                    throw new Exception("unknown=" + value.ToString());
                }
                AncOption2020.getAncOption2020().ProjectFile.IC_Series_Q_Format = type;
            }
        }
        #endregion
        #region setting
        /// <summary>
        /// Writes an FF table with zero global gain followed by an FB table from getCoefpass, 54
        /// entries each and 108 in all, with no music table; coefficients are 32 bits wide on
        /// PRU327 and 24 bits otherwise.
        /// </summary>
        public static void applyAncTable_FF0_FBpass(ConnectManager cm)
        {
            int bitCount = 24;
            if (CurrentICType == ICType.PRU327)
            {
                bitCount = 32;
            }
            List<byte[]> listLR = new List<byte[]>();
            listLR.AddRange(getCoef0(bitCount));
            listLR.AddRange(getCoefpass(bitCount));
            applyAncTable(cm, listLR);
        }
        /// <summary>
        /// The given FF table must have the 54 entries of one getCoef table; it is followed by a
        /// zero-gain FB table, so the device receives 108 entries.
        /// </summary>
        public static void applyAncTable_FFcoef_FB0(ConnectManager cm,
            List<byte[]> listFF)
        {
            if (listFF.Count != 54)
            {
                throw new Exception("number of ANC coef should be 54");
            }
            int bitCount = 24;
            if (CurrentICType == ICType.PRU327)
            {
                bitCount = 32;
            }
            List<byte[]> listLR = new List<byte[]>();
            listLR.AddRange(listFF);
            listLR.AddRange(getCoef0(bitCount));
            applyAncTable(cm, listLR);
        }
        #endregion
        #region ALL_COEF_FROM
        /// <summary>
        /// The zero, pass and inverted-pass tables differ only in the global gain entry; everything
        /// else comes from getCoef.
        /// </summary>
        public static List<byte[]> getCoef0(int bitCount)
        {
            return getCoef(0, bitCount);
        }
        public static List<byte[]> getCoefpass(int bitCount)
        {
            return getCoef(0x7FFFFF, bitCount);
        }
        public static List<byte[]> getCoefpassInverted(int bitCount)
        {
            // After the masking in toVal this becomes 0x800001 on chips that clear the top byte,
            // which is the 24-bit two's complement of 0x7FFFFF; PRU281 keeps the top byte's low
            // six bits and sends 0x3F800001; PRU327 keeps all 32 bits.
            return getCoef(0xFF800001, bitCount);
        }
        /// <summary>
        /// Builds a 54-entry table: a leading count word (2 on PRU281, 1 otherwise), the global
        /// gain, a zero, a one, and then ten groups of five words, each a single leading
        /// coefficient followed by four zeros.
        /// </summary>
        public static List<byte[]> getCoef(uint global_gain, int bitCount)
        {
            List<uint> list = new List<uint>();
            if (CurrentICType == ICType.PRU281)
            {
                list.Add(2);
            }
            else
            {
                list.Add(1);
            }
            list.Add(global_gain);
            list.Add(0);
            // The leading coefficient is one bit, two positions below the top of the chosen width:
            // bit 22 for 24, bit 26 for 28 and bit 30 for 32. Any other width falls back to the
            // 24-bit value.
            uint main_thd = 0x400000;
            if (bitCount == 32)
            {
                main_thd = 0x40000000;
            }
            else if (bitCount == 28)
            {
                main_thd = 0x4000000;
            }
            list.Add(1);
            for (int i = 0; i < 10; i++)
            {
                list.Add(main_thd);
                list.Add(0);
                list.Add(0);
                list.Add(0);
                list.Add(0);
            }
            return toVal(list, CurrentICType);
        }
        #endregion

        /// <summary>
        /// Turns each word into four bytes with BitConverter, so on a little-endian host bs[3] is
        /// the most significant byte: PRU327 keeps it, PRU281 keeps its low six bits, and other
        /// chips clear it, leaving a 24-bit value.
        /// </summary>
        private static List<byte[]> toVal(List<uint> list, ICType ic_type)
        {
            List<byte[]> ret = new List<byte[]>();
            foreach (uint val in list)
            {
                byte[] bs = BitConverter.GetBytes(val);
                if (ic_type == ICType.PRU327)
                {
                }
                else if (ic_type == ICType.PRU281)
                {
                    bs[3] = (byte)(bs[3] & 0x3F);
                }
                else
                {
                    bs[3] = 0;
                }
                ret.Add(bs);
            }
            return ret;
        }


        #region magnitude tuning
        /// <summary>
        /// Read-modify-write of the DSP_PARAM flash region: only the four gain and boost keys are
        /// changed in the image that was read, and the whole image is written back with
        /// writeFlashOTA2.
        /// </summary>
        public static void writeFlashAncMicGain(DeviceObj dev, AncDutInfo info)
        {
            FileSystemTable table = dev.send_OTA_CMD_GET_FILESYSTEM_TABLE();
            if (table == null)
            {
                throw new Exception("No Response");
            }
            //read DSP_PARAM
            byte[] dspParamImage = dev.readFlash(table.DSP_PARAM, 600 * 1000).ToArray();
            DSP_Param_Image dspParam = new DSP_Param_Image(dspParamImage);

            dspParam.setValue("ANCMicGain_L", info.ANCMicGain_L.ToString());
            dspParam.setValue("ANCMicGain_R", info.ANCMicGain_R.ToString());
            dspParam.setValue("ANCMicBoost_L", info.ANCMicBoost_L.ToString());
            dspParam.setValue("ANCMicBoost_R", info.ANCMicBoost_R.ToString());
            List<byte> writeDspParam = dspParam.toImageData();
            dev.writeFlashOTA2(writeDspParam);
        }

        /// <summary>
        /// Fills and returns the shared AncDutInfo held by AncOption2020 in place, not a fresh
        /// object, so a value that fails to read keeps whatever it held before. The device must be
        /// a PRU279, PRU281 or PRU327 chip matching the project's selected chip type, and part
        /// number 0xA1 is refused.
        /// </summary>
        public static AncDutInfo loadAncDutInfo(DeviceObj dev)
        {
            dev.write_tracer("tracer sleeptest 0");
            AncDutInfo info = AncOption2020.getAncOption2020().AncDutInfo;
            if (!VersionCheckUtil.is279(dev.getChipID()) &&
                !VersionCheckUtil.is281(dev.getChipID()) &&
                !VersionCheckUtil.is327(dev.getChipID()))
            {
                throw new Exception("DUT IC Not Support ANC");
            }
            byte part = dev.readPartNo();
            if (part == 0xA1)
            {
                throw new Exception("DUT Part No Not Support ANC");
            }
            // Each of these three checks throws only when the project has selected the chip family
            // that the device is not, so a device of another supported family still fails before
            // any flash read.
            if (!VersionCheckUtil.is279(dev.getChipID()) &&
                 CurrentICType == ICType.PRU279)
            {
                throw new Exception("DUT not PAU18xx sereis");
            }
            if (!VersionCheckUtil.is281(dev.getChipID()) &&
                CurrentICType == ICType.PRU281)
            {
                throw new Exception("DUT not PAU19xx sereis");
            }
            if (!VersionCheckUtil.is327(dev.getChipID()) &&
                CurrentICType == ICType.PRU327)
            {
                throw new Exception("DUT not PAU20xx sereis");
            }
            FileSystemTable table = dev.send_OTA_CMD_GET_FILESYSTEM_TABLE();
            if (table == null)
            {
                throw new Exception("No Response");
            }
            //read DSP_PARAM
            byte[] data = dev.readFlash(table.DSP_PARAM, 60 * 1000).ToArray();
            DSP_Param_Image dsp = new DSP_Param_Image(data);
            info.ANCHybridType = Convert.ToInt32(dsp.getValue("ANCHybridType"));
            info.ANCMicGain_L = Convert.ToInt32(dsp.getValue("ANCMicGain_L"));
            info.ANCMicGain_R = Convert.ToInt32(dsp.getValue("ANCMicGain_R"));
            info.ANCMicBoost_L = Convert.ToInt32(dsp.getValue("ANCMicBoost_L"));
            info.ANCMicBoost_R = Convert.ToInt32(dsp.getValue("ANCMicBoost_R"));

            info.ANC_L1 = Convert.ToInt32(dsp.getValue("ANC_L1"));
            info.ANC_L2 = Convert.ToInt32(dsp.getValue("ANC_L2"));
            info.ANC_R1 = Convert.ToInt32(dsp.getValue("ANC_R1"));
            info.ANC_R2 = Convert.ToInt32(dsp.getValue("ANC_R2"));

            info.AncFitSysOfs = Convert.ToInt32(dsp.getValue("AncFitSysOfs"));
            // These three keys are read one at a time in try blocks, so a DSP image without one of
            // them still loads; the failure is only printed and the field keeps its previous
            // value.
            try
            {
                info.ANCIIR_Para_Arch_En = Convert.ToInt32(dsp.getValue("ANCIIR_Para_Arch_En"));// for PAU 18xx
            }
            catch (Exception ignoreEx)
            {
                Console.WriteLine(ignoreEx.Message);
            }
            try
            {
                info.HTSampleRate = Convert.ToInt32(dsp.getValue("HTSampleRate"));
            }
            catch (Exception ignoreEx)
            {
                Console.WriteLine(ignoreEx.Message);
            }
            try
            {
                info.ANCSampleRate = Convert.ToInt32(dsp.getValue("ANCSampleRate"));
            }
            catch (Exception ignoreEx)
            {
                Console.WriteLine(ignoreEx.Message);
            }
            // Unless the project allows a clock change, the device's codes overwrite the project
            // sample rates: PRU281 maps ANCSampleRate codes 0 to 2 to the three high rates, and
            // PRU279 maps ANCIIR_Para_Arch_En 0 and 1 to the high and low rates. PRU327 leaves the
            // ANC rate alone, and a code outside these cases also leaves it unchanged.
            if (!AncOption2020.getAncOption2020().ProjectFile.IsAllowChangeClkSameRate)
            {
                if (CurrentICType == ICType.PRU281)
                {
                    if (info.ANCSampleRate == 0)
                    {
                        AncOption2020.getAncOption2020().ProjectFile.SampleRate = AncProjectFile.SampleRate_ANC_HIGH;
                    }
                    else if (info.ANCSampleRate == 1)
                    {
                        AncOption2020.getAncOption2020().ProjectFile.SampleRate = AncProjectFile.SampleRate_ANC_HIGH2;
                    }
                    else if (info.ANCSampleRate == 2)
                    {
                        AncOption2020.getAncOption2020().ProjectFile.SampleRate = AncProjectFile.SampleRate_ANC_HIGH3;
                    }
                }
                else if (CurrentICType == ICType.PRU279)
                {
                    if (info.ANCIIR_Para_Arch_En == 0)
                    {
                        AncOption2020.getAncOption2020().ProjectFile.SampleRate = AncProjectFile.SampleRate_ANC_HIGH;
                    }
                    else if (info.ANCIIR_Para_Arch_En == 1)
                    {
                        AncOption2020.getAncOption2020().ProjectFile.SampleRate = AncProjectFile.SampleRate_ANC_LOW;
                    }
                }
                if (info.HTSampleRate == 0)
                {
                    AncOption2020.getAncOption2020().ProjectFile.SampleRateHT = AncProjectFile.SampleRate_HT_LOW;
                }
                else if (info.HTSampleRate == 1)
                {
                    AncOption2020.getAncOption2020().ProjectFile.SampleRateHT = AncProjectFile.SampleRate_HT_HIGH;
                }
            }
            // The DSP image is stored before CUST_DEFAULT is read, so IsLoaded is already true
            // even if a later step throws.
            info.dpi = dsp;
            //read CUST_DEFAULT
            List<byte> cust_image = dev.readFlash(table.CUST_DEFAULT, 20 * 1000);

            string DeviceLR = Cust_Image.getDeviceLR(cust_image.ToArray());
            Cust_Image cust = new Cust_Image();
            cust.loadImage(cust_image);
            // The two codes come from item numbers 25 and 15 of the customer image, converted from
            // their decimal text.
            info.anc_mic_channel = Convert.ToInt32(cust.getItem(25, "anc_mic_channel").getValueDec());
            info.ptp_codec_active = Convert.ToInt32(cust.getItem(15, "ptp_codec_active").getValueDec());

            // A stereo device takes no GRS query; otherwise the device must answer with a known
            // GRS state or the load fails.
            if (DeviceLR.Equals("Stereo"))
            {
                info.grs_status = "Stereo";
            }
            else
            {
                GRS_STATUS grs = dev.send_OTA_CMD_GRS_STATUS();
                if (grs == GRS_STATUS.Unknow)
                {
                    throw new Exception("No response");
                }
                info.grs_status = grs.ToString();
            }


            // Flags the target curve for reload, as the project sample rates may have just
            // changed.
            AncOption2020.getAncOption2020().IsNeedReloadTargetCurve = true;
            return info;
        }

        /// <summary>
        /// Turns on EQ_ANC.IsSortingBiquadGain for the whole write, and the finally block turns it
        /// off again even when a write or the handover throws. Over SPP or AWSPP with a GRS_L or
        /// GRS_R status, it enters OTA mode, hands over and writes the flash table a second time.
        /// </summary>
        public static void writeFlashAncTable(ConnectManager cm, bool is_ht)
        {
            try
            {
                EQ_ANC.IsSortingBiquadGain = true;
                DeviceObj dev = cm.Device;
                writeOneFlashAncTable(dev, is_ht);

                GRS_STATUS grs = dev.send_OTA_CMD_GRS_STATUS();
                Console.WriteLine("dev_GRS_STATUS=" + grs.ToString());
                if (cm.ConnectionType == ConnectionType.SPP ||
                    cm.ConnectionType == ConnectionType.AWSPP)
                {
                    if (grs == GRS_STATUS.GRS_L ||
                        grs == GRS_STATUS.GRS_R)
                    {
                        if (!dev.send_OTA_MODE(true))
                        {
                            throw new Exception("Enter OTA Mode fail");
                        }
                        Console.WriteLine("OTA_CMD_HANDOVER_doing");
                        if (!dev.send_OTA_CMD_HANDOVER())
                        {
                            throw new Exception("OTA_CMD_HANDOVER fail");
                        }
                        Console.WriteLine("OTA_CMD_HANDOVER_OK");
                        writeOneFlashAncTable(dev, is_ht);
                    }
                }
            }
            finally
            {
                EQ_ANC.IsSortingBiquadGain = false;
            }
        }
        /// <summary>
        /// Rebuilds the DSP_PARAM image from the project's manual tuning filters and writes it
        /// back. The HT branch replaces only the HT EQ; the other branch replaces the FF/FB pair of
        /// each scenario and the music EQs, and keys not replaced stay as they were read.
        /// </summary>
        public static void writeOneFlashAncTable(DeviceObj dev, bool is_ht)
        {
            FileSystemTable table = dev.send_OTA_CMD_GET_FILESYSTEM_TABLE();
            if (table == null)
            {
                throw new Exception("No Response");
            }
            //read DSP_PARAM
            byte[] dspParamImage = dev.readFlash(table.DSP_PARAM, 600 * 1000).ToArray();
            DSP_Param_Image dspParam = new DSP_Param_Image(dspParamImage);
            

            AncOption2020 option = AncOption2020.getAncOption2020();
            ICType ic_type = CurrentICType;
            // The HT filter is mandatory here, and its coefficients go to HTEq_L0 at the project's
            // HT sample rate; remoteEQInfo(193) and the HT biquad Q-format flag are set on the
            // image before serializing.
            if (is_ht)
            {
                //HearThough
                FilterCoefs filter = option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_HT);
                if (filter == null)
                {
                    throw new Exception("HearThough filter not found");
                }
                audio_tuning.EQ_Data eq_data = filter.to_EQ_Data(option.ProjectFile.SampleRateHT);
                EQ_ANC eq = new EQ_ANC(eq_data, filter.Inverted, false, ANCType.HT, CurrentICType);
                List<byte[]> coefHT = eq_data.getCoefAnc(CurrentICType, ANCType.HT);
                audio_tuning.AudioParams.replaceANC(dspParam._listDsp, "HTEq_L0", coefHT);
                dspParam.remoteEQInfo(193);
                dspParam.IsEnableHTBiquadQFormat = true;
            }
            else
            {
                //FF
                string[] anc_names = new string[] { "ANC_L0", "ANC_1_L0", "ANC_2_L0", "ANC_3_L0" };
                double sampleRate = option.ProjectFile.SampleRate;
                // A scenario with no FF filter is skipped and keeps its old flash coefficients,
                // while a missing FB filter reuses the FF filter, so FB then matches FF.
                for (int i = 0; i < 4; i++)
                {
                    FilterCoefs filterFF = option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FFS[i]);
                    FilterCoefs filterFB = option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_FBS[i]);
                    if (filterFF == null)
                    {
                        continue;
                    }
                    if (filterFB == null)
                    {
                        filterFB = filterFF;
                    }
                    audio_tuning.EQ_Data eq_dataFF = filterFF.to_EQ_Data(sampleRate);
                    audio_tuning.EQ_Data eq_dataFB = filterFB.to_EQ_Data(sampleRate);
                    EQ_ANC eqff = new EQ_ANC(eq_dataFF, filterFF.Inverted, false, ANCType.FF, CurrentICType);
                    EQ_ANC eqfb = new EQ_ANC(eq_dataFB, filterFB.Inverted, false, ANCType.FB, CurrentICType);
                    List<byte[]> coefFF = eq_dataFF.getCoefAnc(CurrentICType, ANCType.FF);
                    List<byte[]> coefFB = eq_dataFB.getCoefAnc(CurrentICType, ANCType.FB);
                    // On PRU281 entry 1 of each table is split into entries 1 and 2 before
                    // joining, the same layout getCoef_LR sends live.
                    if (CurrentICType == ICType.PRU281)
                    {
                        split281_L1_to_L2(coefFF);
                        split281_L1_to_L2(coefFB);
                    }
                    List<byte[]> listLR = new List<byte[]>();
                    listLR.AddRange(coefFF);
                    listLR.AddRange(coefFB);


                    // PRU327 merges the FF and FB coefficient text into one 32-bit EQ_Data under
                    // the scenario's FF name; this path uses eq_dataFF.coef and eq_dataFB.coef
                    // rather than the listLR bytes built above.
                    if (ic_type == ICType.PRU327)
                    {
                        List<string> coefs = new List<string>();
                        coefs.AddRange(eq_dataFF.coef);
                        coefs.AddRange(eq_dataFB.coef);
                        audio_tuning.EQ_Data merge = new audio_tuning.EQ_Data();
                        merge.is_32bit = true;
                        merge.coef = coefs.ToArray();
                        dspParam.merge327anc(DSP_Param_EQ.EQ_Names_ANC_FF[i], merge);
                    }
                    else
                    {
                        audio_tuning.AudioParams.replaceANC(dspParam._listDsp, anc_names[i], listLR);
                    }


                }
                // PRU327 has one music filter per key in KEY_FILTER_MANUAL_TUNING_MUSICS and
                // stores each sample rate under index i*4+j; for example key 1 at sample-rate
                // index 2 goes to entry 6 of EQ_Names_ANC_FBC_327.
                if (ic_type == ICType.PRU327)
                {
                    for (int i = 0; i < AncProjectFile.KEY_FILTER_MANUAL_TUNING_MUSICS.Length; i++)//ANC_Ch_Num
                    {
                        FilterCoefs fcMusic = option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_MUSICS[i]);
                        if (fcMusic == null)
                        {
                            continue;
                        }
                        for (int j = 0; j < AncProjectFile.SampleRatesMusic.Length; j++)
                        {
                            double fs = AncProjectFile.SampleRatesMusic[j];
                            audio_tuning.EQ_Data eqd = fcMusic.to_EQ_Data(fs);
                            EQ_ANC eq = new EQ_ANC(eqd, fcMusic.Inverted, false, ANCType.Music, CurrentICType);
                            int music_index = i * 4 + j;
                            dspParam.merge327anc(DSP_Param_EQ.EQ_Names_ANC_FBC_327[music_index], eqd);
                        }
                    }
                }
                else
                {
                    //Music
                    FilterCoefs fcMusic = option.ProjectFile.getFilterCoef(AncProjectFile.KEY_FILTER_MANUAL_TUNING_MUSIC);
                    if (fcMusic != null)
                    {
                        // The name is picked by the sample-rate index, so SampleRatesMusic can
                        // have at most four entries here; one music filter is written once per
                        // rate.
                        string[] anc_names_music = new string[] { "ANCEq44K_L0", "ANCEq48K_L0", "ANCEq88K_L0", "ANCEq96K_L0" };
                        for (int i = 0; i < AncProjectFile.SampleRatesMusic.Length; i++)
                        {
                            double fs = AncProjectFile.SampleRatesMusic[i];
                            audio_tuning.EQ_Data eqd = fcMusic.to_EQ_Data(fs);
                            EQ_ANC eq = new EQ_ANC(eqd, fcMusic.Inverted, false, ANCType.Music, CurrentICType);
                            List<byte[]> coefMusic = eqd.getCoefAnc(CurrentICType, ANCType.Music);
                            audio_tuning.AudioParams.replaceANC(dspParam._listDsp, anc_names_music[i], coefMusic);
                        }
                    }
                }
            }

            List<byte> writeDspParam = dspParam.toImageData();
            dev.writeFlashOTA2(writeDspParam);
        }

        /// <summary>
        /// Inverse of split281_L1_to_L2 on int values: bits 0-23 of entry 1 are joined with the low
        /// six bits of entry 2 as bits 24-29, and bit 29 is copied into bits 30-31 as a sign. For
        /// example 0x123456 and 0x3F give 0xFF123456, and entry 2 becomes 0.
        /// </summary>
        public static void merge281_L12_to_L1(List<int> list)
        {
            //281
            //eq_data.coef[1]   - 0x3FFFFFFF=>0xffffffff
            //     coef[2]       - 0x3F=>0x3f000000
            if (list == null)
            {
                return;
            }
            int l2_val = ((list[2] & 0x3F) << 24);
            int new_l1 = (list[1] & 0x00FFFFFF) | l2_val;
            if ((l2_val & 1 << 29) > 0)
            {
                new_l1 |= unchecked((int)0xC0000000);
            }
            list[1] = new_l1;
            list[2] = 0;
        }
        /// <summary>
        /// L1 gets bits 0-23 and L2 gets bits 24-29 of the combined word, and bits 30-31 are
        /// dropped; 0x3F123456 splits into 0x123456 and 0x3F.
        /// </summary>
        public static void split281_L1_to_L2(UInt32 ANC_L12,
            out UInt32 ANC_L1, out UInt32 ANC_L2)
        {
            UInt32 _ANC_L1L = ANC_L12 & 0x00FFFFFF;
            UInt32 _ANC_L1H = ANC_L12 >> 24 & 0x3F;
            ANC_L2 = _ANC_L1H;
            ANC_L1 = _ANC_L1L;
        }
        /// <summary>
        /// Same split done in place on entries 1 and 2 of a byte table, so the list must hold at
        /// least three entries of four or more bytes; the old entry 2 is overwritten.
        /// </summary>
        public static void split281_L1_to_L2(List<byte[]> list)
        {
            if (list == null)
            {
                return;
            }
            UInt32 ANC_L12 = BitConverter.ToUInt32(list[1], 0);
            UInt32 _ANC_L1L = ANC_L12 & 0x00FFFFFF;
            UInt32 _ANC_L1H = ANC_L12 >> 24 & 0x3F;
            list[1] = BitConverter.GetBytes(_ANC_L1L);
            list[2] = BitConverter.GetBytes(_ANC_L1H);
        }
        #endregion


        #region apply coef
        /// <summary>
        /// Writes the HT table live, then repeats the OTA-mode handover and second write used by
        /// writeFlashAncTable when a SPP or AWSPP link reports GRS_L or GRS_R.
        /// </summary>
        public static void applyHtTable(ConnectManager cm, List<byte[]> listLR)
        {
            _log.log("applyAncTable");
            DeviceObj dev = cm.Device;
            applyOneAncTable(dev, ConnectObj.WRITE_HT_EQ, listLR);

            GRS_STATUS grs = dev.send_OTA_CMD_GRS_STATUS();
            Console.WriteLine("dev_GRS_STATUS=" + grs.ToString());
            if (cm.ConnectionType == ConnectionType.SPP ||
                cm.ConnectionType == ConnectionType.AWSPP)
            {
                if (grs == GRS_STATUS.GRS_L ||
                    grs == GRS_STATUS.GRS_R)
                {
                    if (!dev.send_OTA_MODE(true))
                    {
                        throw new Exception("Enter OTA Mode fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_doing");
                    if (!dev.send_OTA_CMD_HANDOVER())
                    {
                        throw new Exception("OTA_CMD_HANDOVER fail");
                    }
                    Console.WriteLine("OTA_CMD_HANDOVER_OK");
                    applyOneAncTable(dev, ConnectObj.WRITE_HT_EQ, listLR);
                }
            }
        }

        /// <summary>
        /// Sends the FF/FB IIR table and then the optional music table, choosing the music table by
        /// the project's music sample rate. Its handover differs from the flash path: it sends MMI
        /// command 0x46, waits 300 ms and fails unless the GRS status has changed before writing
        /// both tables again.
        /// </summary>
        public static void applyAncTable(ConnectManager cm, List<byte[]> listLR, List<byte[]> listMusic = null)
        {
            _log.log("applyAncTable");
            DeviceObj dev = cm.Device;
            // PRU281 always uses the 44K music table; a music rate not in SampleRatesMusic leaves
            // 0xFF, which applyOneAncTable treats as nothing to write.
            byte table_id = 0xFF;
            if (VersionCheckUtil.is281(dev.getChipID()))
            {
                table_id = ConnectObj.WRITE_ANC_AUDIO_44K_EQ;
            }
            else if (AncOption2020.getAncOption2020().ProjectFile.SampleRateMusic ==
                AncProjectFile.SampleRatesMusic[0])
            {
                table_id = ConnectObj.WRITE_ANC_AUDIO_44K_EQ;
            }
            else if (AncOption2020.getAncOption2020().ProjectFile.SampleRateMusic ==
                AncProjectFile.SampleRatesMusic[1])
            {
                table_id = ConnectObj.WRITE_ANC_AUDIO_48K_EQ;
            }
            else if (AncOption2020.getAncOption2020().ProjectFile.SampleRateMusic ==
                AncProjectFile.SampleRatesMusic[2])
            {
                table_id = ConnectObj.WRITE_ANC_AUDIO_88K_EQ;
            }
            else if (AncOption2020.getAncOption2020().ProjectFile.SampleRateMusic ==
                AncProjectFile.SampleRatesMusic[3])
            {
                table_id = ConnectObj.WRITE_ANC_AUDIO_96K_EQ;
            }
            applyOneAncTable(dev, ConnectObj.WRITE_USER_DEF_ANC_IIR, listLR);
            applyOneAncTable(dev, table_id, listMusic);

            GRS_STATUS grs1 = dev.send_OTA_CMD_GRS_STATUS();
            _log.log("GRS_STATUS1=" + grs1);
            if (cm.ConnectionType == ConnectionType.SPP ||
                cm.ConnectionType == ConnectionType.AWSPP)
            {
                if (grs1 == GRS_STATUS.GRS_L ||
                    grs1 == GRS_STATUS.GRS_R)
                {
                    if (!dev.send_MMI_command(0x46/*MCU_MMI_GRS_HANDOVER*/))
                    {
                        throw new Exception("APP_MMI_GRS_HANDOVER");
                    }
                    Thread.Sleep(300);
                    GRS_STATUS grs2 = dev.send_OTA_CMD_GRS_STATUS();
                    _log.log("GRS_STATUS2=" + grs2);
                    if (grs1 == grs2)
                    {
                        throw new Exception("Handover Fail : GRS Status not change");
                    }
                    applyOneAncTable(dev, ConnectObj.WRITE_USER_DEF_ANC_IIR, listLR);
                    applyOneAncTable(dev, table_id, listMusic);
                }
            }

        }

        /// <summary>
        /// A null or empty list, or table ID 0xFF, sends nothing. Otherwise it selects the table,
        /// sends the entries and asks the DSP to reload its IIR EQ, in that order.
        /// </summary>
        public static void applyOneAncTable(DeviceObj dev,
            byte table_id, List<byte[]> listLR)
        {
            if (listLR == null || listLR.Count == 0)
            {
                return;
            }
            if (table_id == 0xFF)
            {
                return;
            }
            _log.log("applyOneAncTable, listLR.Count=" + listLR.Count);

            if (table_id == ConnectObj.WRITE_USER_DEF_ANC_IIR ||
                table_id == ConnectObj.WRITE_ANC_AUDIO_44K_EQ ||
                table_id == ConnectObj.WRITE_ANC_AUDIO_48K_EQ ||
                table_id == ConnectObj.WRITE_ANC_AUDIO_88K_EQ ||
                table_id == ConnectObj.WRITE_ANC_AUDIO_96K_EQ)
            {
                // On PRU327 each four-byte entry of the IIR and music tables is split into two
                // entries holding its low and high byte pairs, so 108 entries become 216.
                if (CurrentICType == ICType.PRU327)
                {
                    List<byte[]> newList = new List<byte[]>();
                    foreach (byte[] bs in listLR)
                    {
                        byte[] bs1 = new byte[4];
                        byte[] bs2 = new byte[4];
                        bs1[0] = bs[0];
                        bs1[1] = bs[1];
                        bs2[0] = bs[2];
                        bs2[1] = bs[3];
                        newList.Add(bs1);
                        newList.Add(bs2);
                    }
                    _log.log("applyOneAncTable, listLR.Count_old_2byte=" + listLR.Count);
                    listLR = newList;
                    _log.log("applyOneAncTable, listLR.Count_new_2bytes=" + listLR.Count);
                }
            }

            _log.log("[applyOneAncTable] table_id=" + table_id);
            dev.send_DSP_CMD_CONFIG_WRITE_TBL(table_id);
            dev.send_DSP_CMD_WRITE_TBL(listLR);
            dev.send_DSP_CMD_UPDATE_IIR_EQ();

            // After an HT write, command 62 is sent with index 2 and flag 1, so the HT EQ is
            // switched on.
            if (table_id == ConnectObj.WRITE_HT_EQ)
            {
                uint ht_idx = 2;
                uint ht_flag_on = 0x01;
                dev.send_DSP_Command("EQ_ON_OFF",
                                        (byte)62, new uint[] { ht_idx, ht_flag_on });
            }
        }

        /// <summary>
        /// Sends both sides: zero takes sign code 2 and magnitude 0.
        /// </summary>
        public static void applyGlobalGainToZero(DeviceObj dev)
        {
            applyGlobalGain(dev, 0, 0);
        }
        /// <summary>
        /// NaN marks the side not being changed, so only the chosen FF or FB command is sent.
        /// </summary>
        public static void applyGlobalGain(DeviceObj dev, bool isFF, double gain)
        {
            if (isFF)
            {
                applyGlobalGain(dev, gain, double.NaN);
                return;
            }
            applyGlobalGain(dev, double.NaN, gain);
        }
        public static void applyGlobalGain(DeviceObj dev, double gain_l, double gain_r)
        {
            if (!double.IsNaN(gain_l))
            {
                // Sign code 1 means positive and 2 means zero or negative. The magnitude is in 0.1
                // dB steps, truncated, and divided in decimal so that 0.3 dB gives 3 steps. For
                // example, -3.25 dB is sent as {2, 32}.
                uint sign_l = gain_l > 0 ? 1u : 2u;
                uint val_l = (uint)Math.Abs((decimal)gain_l / 0.1m);//0.1dB as unit
                uint[] cmd_l = new uint[] { sign_l, val_l };
                if (!dev.send_DSP_Command("CMD_Adjust_IIR_Gain_Left_FF",
                    (byte)50, cmd_l))
                {
                    throw new Exception("Adjust_IIR_Gain fail");
                }
            }
            if (!double.IsNaN(gain_r))
            {
                // FB uses the same sign and 0.1 dB encoding as FF, sent as command 51 instead of
                // 50.
                uint sign_r = gain_r > 0 ? 1u : 2u;
                uint val_r = (uint)Math.Abs((decimal)gain_r / 0.1m);//0.1dB as unit
                uint[] cmd_r = new uint[] { sign_r, val_r };
                if (!dev.send_DSP_Command("CMD_Adjust_IIR_Gain_Side_FB"
                            , (byte)51, cmd_r))
                {
                    throw new Exception("Adjust_IIR_Gain fail");
                }
            }
        }
        #endregion

        #region HT
        /// <summary>
        /// HT coefficients come only from the filter design stored in AncOption2020.
        /// </summary>
        public static List<byte[]> getCoef_ht()
        {
            return AncOption2020.getAncOption2020().getCOEF_FILTER_DESIGN_HT();
        }
        #endregion

        #region session music
        /// <summary>
        /// Coefficient sources are matched by exact label text, and the labels' positions match the
        /// COEF_FROM_* constants.
        /// </summary>
        public static string[] ALL_COEF_FROM = { "From Filter Design", "From AI ANC Tuning", "OFF", "ALL PASS", "ALL PASS Inverted" };
        public static string[] NO_AI_COEF_FROM = { "From Filter Design", "OFF", "ALL PASS", "ALL PASS Inverted" };

        /// <summary>
        /// Music has no AI source, so the AI label throws here. Built-in music tables use 28-bit
        /// width on PRU327, while the LR tables use 32-bit.
        /// </summary>
        public static List<byte[]> getCoef_music(string type)
        {
            AncOption2020 option = AncOption2020.getAncOption2020();
            int bitCount = 24;
            if (CurrentICType == ICType.PRU327)
            {
                bitCount = 28;
            }
            if (type.Equals(ALL_COEF_FROM[0]))
            {
                return option.getCOEF_FILTER_DESIGN_music();
            }
            else if (type.Equals(ALL_COEF_FROM[2]))
            {
                return getCoef0(bitCount);
            }
            else if (type.Equals(ALL_COEF_FROM[3]))
            {
                return getCoefpass(bitCount);
            }
            else if (type.Equals(ALL_COEF_FROM[4]))
            {
                return getCoefpassInverted(bitCount);
            }
            throw new Exception("unknow_anc_type=" + type);
        }
        #endregion
        #region session LR
        /// <summary>
        /// Returns one side's table; filter-design and AI sources get isFF and its negation as two
        /// flags, selecting only the FF or only the FB part.
        /// </summary>
        private static List<byte[]> getCoef(string type, bool isFF)
        {
            AncOption2020 option = AncOption2020.getAncOption2020();
            int bitCount = 24;
            if (CurrentICType == ICType.PRU327)
            {
                bitCount = 32;
            }
            if (type.Equals(ALL_COEF_FROM[0]))
            {
                return option.getCOEF_FILTER_DESIGN(isFF, !isFF);
            }
            else if (type.Equals(ALL_COEF_FROM[1]))
            {
                return option.getCOEF_AI_TUNING(isFF, !isFF);
            }
            else if (type.Equals(ALL_COEF_FROM[2]))
            {
                return getCoef0(bitCount);
            }
            else if (type.Equals(ALL_COEF_FROM[3]))
            {
                return getCoefpass(bitCount);
            }
            else if (type.Equals(ALL_COEF_FROM[4]))
            {
                return getCoefpassInverted(bitCount);
            }
            throw new Exception("unknow_anc_type=" + type);
        }

        /// <param name="is_ff_fb"></param>
        /// <param name="ff_type"></param>
        /// <param name="fb_type"></param>
        /// <returns></returns>
        public static List<byte[]> getCoef_LR(bool is_ff_fb,
            string ff_type, string fb_type)
        {
            // When is_ff_fb is false, fb_type is ignored and FB is a byte-for-byte copy of FF in a
            // separate list; the 281 split below then changes each list once, where one shared
            // list would be split twice.
            List<byte[]> coefFF = getCoef(ff_type, true);
            List<byte[]> coefFB;
            if (is_ff_fb)
            {
                coefFB = getCoef(fb_type, false);
            }
            else
            {
                //equal FF
                coefFB = new List<byte[]>();
                foreach (byte[] bs in coefFF)
                {
                    byte[] copy = new byte[bs.Length];
                    for (int i = 0; i < bs.Length; i++)
                    {
                        copy[i] = bs[i];
                    }
                    coefFB.Add(copy);
                }
            }

            List<byte[]> listLR = new List<byte[]>();
            //281
            if (CurrentICType == ICType.PRU281)
            {
                split281_L1_to_L2(coefFF);
                split281_L1_to_L2(coefFB);
            }
            listLR.AddRange(coefFF);
            listLR.AddRange(coefFB);
            return listLR;
        }
        #endregion

        #region control session

        /// <summary>
        /// On PRU281 only the delay for the chosen side is written, shifted into bits 4-13 under
        /// mask 0x3ff0, so 5 becomes 0x50 and values above 1023 lose their top bits. Other chips
        /// get both delays and a zero sign word in command 93, whatever isFF says.
        /// </summary>
        public static void cmd_delay(DeviceObj dev, bool isFF,
            uint delay_ff, uint delay_fb)
        {
            if (VersionCheckUtil.is281(dev.getChipID()))
            {
                uint val = isFF ? delay_ff : delay_fb;
                val <<= 4;
                dev.common_write_register(0x4001CCD4,
                                                   val, 0x3ff0u);
                return;
            }
            uint sign = 0;
            if (!dev.send_DSP_Command("delay_adjust"
                    , (byte)93,
                new uint[] { delay_ff, delay_fb, sign }))
            {
                throw new Exception("no_response");
            }
        }
        /// <summary>
        /// On PRU281 this starts from a base magnitude the device must already hold and writes an
        /// absolute register value, not an offset. The path comes from dev._is_anc_path_ff, not
        /// from isFF. Other chips get command 94 (FF) or 95 (FB) with sign 1 for zero or positive,
        /// sign 2 for negative, and the step count.
        /// </summary>
        public static void cmd_magnitude(DeviceObj dev, bool isFF, int mag)
        {
            if (VersionCheckUtil.is281(dev.getChipID()))
            {
                if (double.IsNaN(dev._anc_base_magnitude_ff)
                    || double.IsNaN(dev._anc_base_magnitude_fb))
                {
                    throw new Exception("Base magnitude NOT initial," +
                        " please ANC ON first");
                }
                double unit = mag >= 0 ? 0.1 : -0.1;
                double base_mag = dev._is_anc_path_ff ?
                    dev._anc_base_magnitude_ff : dev._anc_base_magnitude_fb;
                // The base value is a 30-bit register field, so bit 29 is copied into bits 30-31
                // to make it a negative int before scaling.
                int val = (int)(base_mag);
                //--signed fix before per-0.1dB calc
                if ((val & (1 << 29)) > 0)
                {
                    val |= unchecked((int)0xC0000000);
                }
                //--adjust per-0.1dB
                for (int i = 0; i < Math.Abs(mag); i++)
                {
                    // Each step multiplies by 10^(0.1/20), about 1.01158, or its inverse,
                    // truncating each time; for example 1048576 with mag 1 becomes 1060717, and
                    // ten steps give about one decibel.
                    val = (int)(val * Math.Pow(10, unit / 20));
                }
                //--apply to dsp
                val &= (1 << 30) - 1;
                // Only the low 30 bits are written, to the FF or FB register chosen by the
                // device's current path.
                uint addr = (uint)(dev._is_anc_path_ff ?
                                        0x4001CC8C : 0x4001CC98);
                dev.common_write_register(addr, (uint)val, 0x3FFFFFFF);
                _log.log("[cmd_magnitude_281] " +
                    "addr=0x" + addr.ToString("X") +
                    ", val=" + ((uint)base_mag).ToString("X") +
                    ", mask=0x3FFFFFFF");
                return;
            }
            //---------------------
            //PAU18XX
            //---------------------
            byte cmd = isFF ?
                (byte)94 :
                (byte)95;
            uint sign = mag >= 0 ? 1u : 2u;
            uint diff = (uint)Math.Abs(mag);
            if (!dev.send_DSP_Command(
                "magnitude_adjust_" + (isFF ? "FF" : "FB")
                , cmd,
                new uint[] { sign, diff }))
            {
                throw new Exception("no_response");
            }
        }
        /// <summary>
        /// Both sides share one register, each in its own 9-bit field: FF in bits 3-11 (mask 4088)
        /// and FB in bits 15-23 (mask 0xFF8000), so 5 on FF writes 0x28 and leaves the FB field as
        /// it is.
        /// </summary>
        public static void cmd_phase_ft(DeviceObj dev, bool isFF, uint val)
        {
            if (isFF)
            {
                val <<= 3;
                dev.common_write_register(0x4001CC58u,
                                                     val,
                                                    4088u);
            }
            else
            {
                val <<= 15;
                dev.common_write_register(0x4001CC58u,
                                                    val,
                                                    0xFF8000u);
            }
        }

        /// <summary>
        /// [7:6] - anc_mute
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="is_anc_off"></param>
        public static void cmd_anc_mute(DeviceObj dev, bool is_anc_off)
        {
            // Off sets both bits, 0xC0, and on clears them; the mask leaves the other bits of the
            // register unchanged.
            uint val = is_anc_off ? (3u << 6) : (0u << 6);
            dev.common_write_register(0x4001CCC4u,
                                                          val, 192u);// 1100_0000
        }
        #endregion
    }
}
