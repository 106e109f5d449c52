/*
 * Parses a byte buffer into six consecutive 6-byte records and writes them back by joining them in
 * the same order. read builds a new instance, loadImage replaces this instance's list with a
 * freshly read one, and toImageData concatenates whatever records the list holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WeldaRex.enum_struct {
    public class DongleState :IImage{
        public List<byte[]> audio_dongle_state = new List<byte[]>();
        public DongleState() { }
        public static DongleState read(byte[] buf) {
            try {
                DongleState state = new DongleState();
                using (BinaryReader reader = new BinaryReader(new MemoryStream(buf))) {
                    // ReadBytes does not throw at the end of the stream, so a short buffer gives
                    // short or empty records: 20 bytes gives lengths 6,6,6,2,0,0, and toImageData
                    // then returns 20 bytes. Bytes past offset 36 are ignored.
                    state.audio_dongle_state.Add(reader.ReadBytes(6));
                    state.audio_dongle_state.Add(reader.ReadBytes(6));
                    state.audio_dongle_state.Add(reader.ReadBytes(6));
                    state.audio_dongle_state.Add(reader.ReadBytes(6));
                    state.audio_dongle_state.Add(reader.ReadBytes(6));
                    state.audio_dongle_state.Add(reader.ReadBytes(6));
                }
                return state;
            } catch (Exception ex) {
                throw new Exception("read dongle_state fail : " + ex.Message);
            }
        }
        public void loadImage(byte[] data) {
            audio_dongle_state = read(data).audio_dongle_state;
        }
        /// <summary>
        /// After read or loadImage this is 6, because read always adds six entries, even when they
        /// are empty.
        /// </summary>
        public int getDataCount() {
            return this.audio_dongle_state.Count();
        }

        /// <summary>
        /// 回到固件格式
        /// </summary>
        /// <returns></returns>
        public List<byte> toImageData() {
            List<byte> list = new List<byte>();
            foreach (byte[] it in audio_dongle_state) {
                list.AddRange(it);
            }
            return list;
        }
    }
}
