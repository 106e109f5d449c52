/*
 * Numbers a stop value followed by four octaves of twelve semitones each, octave 4 through octave
 * 7, for 49 members in all.
 */
namespace WeldaRex
{
    public enum Tone
    {
        /// <summary>
        /// Zero stops the tone, and it is also the enum's default value.
        /// </summary>
        TONE_STOP, // 0

        /// <summary>
        /// A tone's value is (octave - 4) * 12 plus its position from C = 1 to B = 12, so TONE_5_A
        /// is 12 + 10 = 22. The values are implicit, so inserting a member shifts every later
        /// number.
        /// </summary>
        TONE_4_C, // 1
        TONE_4_Cis, // 2
        TONE_4_D, // 3
        TONE_4_Dis, // 4
        TONE_4_E, // 5
        TONE_4_F, // 6
        TONE_4_Fis, // 7
        TONE_4_G, // 8
        TONE_4_Gis, // 9
        TONE_4_A, // 10
        TONE_4_Ais, // 11
        TONE_4_B, // 12

        TONE_5_C, // 13
        TONE_5_Cis, // 14
        TONE_5_D, // 15
        TONE_5_Dis, // 16
        TONE_5_E, // 17
        TONE_5_F, // 18
        TONE_5_Fis, // 19
        TONE_5_G, // 20
        TONE_5_Gis, // 21
        TONE_5_A, // 22
        TONE_5_Ais, // 23
        TONE_5_B, // 24

        TONE_6_C, // 25
        TONE_6_Cis, // 26
        TONE_6_D, // 27
        TONE_6_Dis, // 28
        TONE_6_E, // 29
        TONE_6_F, // 30
        TONE_6_Fis, // 31
        TONE_6_G, // 32
        TONE_6_Gis, // 33
        TONE_6_A, // 34
        TONE_6_Ais, // 35
        TONE_6_B, // 36

        TONE_7_C, // 37
        TONE_7_Cis, // 38
        TONE_7_D, // 39
        TONE_7_Dis, // 40
        TONE_7_E, // 41
        TONE_7_F, // 42
        TONE_7_Fis, // 43
        TONE_7_G, // 44
        TONE_7_Gis, // 45
        TONE_7_A, // 46
        TONE_7_Ais, // 47
        TONE_7_B // 48
    };
}
