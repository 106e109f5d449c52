using System;
using System.Collections.Generic;
using System.Linq;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// 本Class定義BT IC Register使用的HA DSP ID Command PATTEN
    /// </summary>
    public class HA_DSPID
    {
        // define HA DSP command sub function ID
        public enum DSPSUBID : uint
        {
            DSP_SET_AEA_config = 0x031000,

            DSP_SET_Volume_Index = 0x03010A,
           
            DSP_Beamforming_config = 0x030A00,

            DSP_WNR_config = 0x030F00,

            DSP_Mode_table = 0x030210,

            DSP_AFC_config = 0x030304,

            DSP_INR_config = 0x03050A,

            DSP_User_EQ_switch = 0x030800,
            
            DSP_Mix_Mode = 0x030912,

            DSP_WRITE_HA_DSP_PARAM = 0x690001,

            DSP_WRITE_HA_WDRC_TABLE = 0x690003,

            DSP_WRITE_HA_USER_EQ = 0x690004,

            DSP_WRITE_HA_MODE_EQ = 0x690005,

            MP_WRITE_HA_ADDAGAIN_TABLE = 0x690008,  //ADD A DA AD GAIN TABLE FOR PATCH TUNING TOOL

            MP_WRITE_HA_HWIO_TABLE = 0x690007,  //ADD A HWIO TABLE FOR PATCH TUNING TOOL

            MP_WRITE_HA_NRBG_TABLE = 0x690006, //ADD A NRBG TABLE FOR PATCH TUNING TOOL

            MP_WRITE_HA_HTEST_SPEAKER = 0x690009, //ADD A HTEST TABLE FOR PATCH TUNING TOOL

            DSP_PURE_TONE_GENERATOR = 0x030C09,

            DSP_WRITE_HA_USER_PEQ = 0x03080C,  //User PEQ

            DSP_SWITCH_MIC = 0x030936,

            DSP_SE_ENABLE_SWITCH = 0x037101,

            DSP_SE_MODE = 0x037102,

            DSP_SE_INPUT_TYPE = 0x037103,

            DSP_SE_AUGMENT_BASS = 0x037105,

            DSP_FDSG_MODE_TABLE = 0x033205,      //FDSG

            DSP_FDSG_RESET = 0x033201,      //FDSG

            DSP_EARZEN_MODE = 0x033002,
        }

        /// <summary>
        /// Byte Array 轉換 Command H-SPI U24
        /// </summary>
        /// <param name="source">byte array.</param>
        /// <returns>List of Unit32 type command.</returns>
        public static uint[] ByteArrayToCommandU24List(List<byte> source)
        {
            // Packs the bytes three at a time into 24-bit words, low byte first. For example,
            // {0x01, 0x02, 0x03, 0x04} gives {0x030201, 0x000004}. An empty list gives an empty
            // array.
            List<uint> ret = new List<uint>();

            uint temp = 0;

            // packed to U24
            for (int i = 0; i < source.Count; i++)
            {
                // Position of the byte inside its word: 0 sets bits 0-7, 1 sets bits 8-15, 2 sets
                // bits 16-23.
                int mod = i % 3;

                temp = temp | ((uint)source[i] << (8 * mod));

                // The third byte completes a word, so the word is stored and the accumulator is
                // cleared for the next one.
                if (((i + 1) % 3) == 0)
                {
                    ret.Add(temp);
                    temp = 0;
                }
            }

            // A trailing one or two bytes still form a word, with the unused high bytes left as
            // zero.
            if ((source.Count % 3) != 0)
            {
                ret.Add(temp);
            }

            return ret.ToArray();
        }
    }


}
