namespace BRIMEDEX
{
    public enum DSPSUBID : uint
    {
        /// <summary>
        /// Each code packs a group number into bits 16 and up and a sub-ID into the low 16 bits.
        /// Shift binds tighter than "|", so 0x69 &lt;&lt; 16 | 0x04 = 0x690004.
        /// </summary>
        DSP_SET_VOLUME_INDEX = 0x03 << 16 | 0x010A,
        DSP_USER_EQ_SWITCH = 0x69 << 16 | 0x04,
        DSP_WRITE_HA_DSP_PARAM = 0x69 << 16 | 0x01,   //!< Set DSP parameter
        DSP_WRITE_HA_WDRC_TABLE = 0x69 << 16 | 0x03,   //!< Set WDRC Table
        /// <summary>
        /// This entry shares group 0x03 with DSP_SET_VOLUME_INDEX, but its sub-ID 0x0E00 keeps the
        /// packed value distinct (0x030E00).
        /// </summary>
        DSP_SET_PASSTHROUGH_MODE = 0x03 << 16 | 0x0E00,
        /// <summary>
        /// The 0x69 group uses sub-IDs 0x01, 0x03, 0x04 and 0x06 to 0x09. A new entry must not
        /// reuse one of them.
        /// </summary>
        MP_WRITE_HA_HWIO_TABLE = 0x69 << 16 | 0x07, //!< Write HW IO Table
        MP_WRITE_HA_NRBG_TABLE = 0x69 << 16 | 0x06, //!< Write HA NRBG Table
        MP_WRITE_HA_ADDAGAIN_TABLE = 0x69 << 16 | 0x08, //!< Write DAC/ADC Table
        MP_WRITE_HA_HTEST_SPEAKER = 0x69 << 16 | 0x09, //!< Write HDET Speaker
    }
}
