/*
 * Defines ANC modes numbered 0 to 4 and IC types ending in unknown.
 */
namespace WeldaRex.anc_tuning_2020.manual
{
    public enum ANCType
    {
        FF = 0,
        FB = 1,
        Music = 2,
        HT = 3,
        Audio = 4,
    }

    public enum ICType
    {
        PRU267,
        PRU279,
        PRU281,
        PRU327,

        unknown
    }
}
