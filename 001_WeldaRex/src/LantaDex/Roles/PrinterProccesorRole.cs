/*
 * Note codes: TONE_STOP is 0, then twelve semitones per octave from 4 to 7, numbered 1 to 48 in
 * declaration order.
 */
namespace LantaDex.Roles
{
    public enum PrinterProccesorRole
    {
        TONE_STOP = 0,

        TONE_4_C,
        TONE_4_Cis,
        TONE_4_D,
        TONE_4_Dis,
        TONE_4_E,
        TONE_4_F,
        TONE_4_Fis,
        TONE_4_G,
        TONE_4_Gis,
        TONE_4_A,
        TONE_4_Ais,
        TONE_4_B,

        /// <summary>
        /// Value 13; a tone's value is 1 + 12 × (octave − 4) + semitone index, so TONE_5_D is 1 +
        /// 12 + 2 = 15.
        /// </summary>
        TONE_5_C,
        TONE_5_Cis,
        TONE_5_D,
        TONE_5_Dis,
        TONE_5_E,
        TONE_5_F,
        TONE_5_Fis,
        TONE_5_G,
        TONE_5_Gis,
        TONE_5_A,
        TONE_5_Ais,
        TONE_5_B,

        TONE_6_C,
        TONE_6_Cis,
        TONE_6_D,
        TONE_6_Dis,
        TONE_6_E,
        TONE_6_F,
        TONE_6_Fis,
        TONE_6_G,
        TONE_6_Gis,
        TONE_6_A,
        TONE_6_Ais,
        TONE_6_B,

        TONE_7_C,
        TONE_7_Cis,
        TONE_7_D,
        TONE_7_Dis,
        TONE_7_E,
        TONE_7_F,
        TONE_7_Fis,
        TONE_7_G,
        TONE_7_Gis,
        TONE_7_A,
        TONE_7_Ais,
        TONE_7_B,
    }
}
