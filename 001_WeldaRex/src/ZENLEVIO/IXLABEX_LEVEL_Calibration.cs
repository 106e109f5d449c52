/*
 * Parses a calibration buffer for up to three LEDs and packs one LED's level and PWM byte into a
 * 32-bit value. Build the object from the buffer first, then call getVal.
 */
using System;
using System.IO;

namespace ZENLEVIO {
    public class IXLABEX_LEVEL_Calibration {
        public byte led_active_mask;
        public byte led_level_count;
        public byte led_enable_pwn;
        public byte[] led1_levels;
        public byte[] led2_levels;
        public byte[] led3_levels;
        public byte[] led1_pwms;
        public byte[] led2_pwms;
        public byte[] led3_pwms;

        /// <summary>
        /// led_seq must be 1, 2 or 3, or an exception is thrown; level indexes both arrays, so it
        /// must be below the number of bytes actually read.
        /// </summary>
        public UInt32 getVal(int led_seq, int level = 0) {
            byte[] levels = null;
            if (led_seq == 1) {
                levels = led1_levels;
            } else if (led_seq == 2) {
                levels = led2_levels;
            } else if (led_seq == 3) {
                levels = led3_levels;
            } else {
                throw new Exception("XXXX");
            }

            byte[] pwms = null;
            if (led_seq == 1) {
                pwms = led1_pwms;
            } else if (led_seq == 2) {
                pwms = led2_pwms;
            } else if (led_seq == 3) {
                pwms = led3_pwms;
            } else {
                throw new Exception("XXXX");
            }

            // For a level byte of 0x12 and a PWM byte of 0x34, the result is 0x7000 | 0x1200 |
            // 0x34 = 0x7234; bits in the level's high nibble OR into the 0x7.
            return 0x7000U | (((UInt32)levels[level]) << 8) | pwms[level];
        }

        public IXLABEX_LEVEL_Calibration(byte[] buf) {
            using (var br = new BinaryReader(new MemoryStream(buf))) {
                // Layout: three header bytes, then six runs of led_level_count bytes, levels for
                // LEDs 1 to 3 followed by PWMs for LEDs 1 to 3.
                led_active_mask = br.ReadByte();
                led_level_count = br.ReadByte();
                led_enable_pwn = br.ReadByte();
                // A short buffer makes ReadBytes return shorter arrays rather than throw, while a
                // buffer under three bytes makes ReadByte throw.
                led1_levels = br.ReadBytes(led_level_count);
                led2_levels = br.ReadBytes(led_level_count);
                led3_levels = br.ReadBytes(led_level_count);
                led1_pwms = br.ReadBytes(led_level_count);
                led2_pwms = br.ReadBytes(led_level_count);
                led3_pwms = br.ReadBytes(led_level_count);
            }
        }
    }
}
