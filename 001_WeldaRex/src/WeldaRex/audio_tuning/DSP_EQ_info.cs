/*
 * Converts between the editable left and right EQ_Data band lists and a compact byte block. The
 * block holds a signed global gain byte, the left and right band counts, then one 5-byte
 * DSP_EQ_DATA record per band, left bands first. The byte constructor and toBytes read and write
 * that block. The EQ_Data constructor packs both channels into it, and get_EQ_Data_L and
 * get_EQ_Data_R split it back out using the two counts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WeldaRex.eq_tuning;
using System.IO;
using WeldaRex.eq_tuning.filter;
using WeldaRex.eq_tuning.peak_filter;

namespace WeldaRex.audio_tuning
{
    public class DSP_EQ_info
    {
        /// <summary>
        /// Global gain in tenths of a dB: 1.5 dB is stored as 15, so the stored range is -12.8 to
        /// 12.7 dB.
        /// </summary>
        public sbyte global_gain;
        public byte band_left_size;
        public byte band_right_size;
        /// <summary>
        /// Left bands sit at indices 0 to band_left_size-1 and right bands follow them; this stays
        /// null when the EQ_Data constructor gets a null left channel.
        /// </summary>
        public DSP_EQ_DATA[] data;
        
        public const int G_GAIN_X = 10;
        public const int GAIN_X = 10;
        /// <summary>
        /// Q is stored in 1/32 steps: Q 0.5 becomes 16, and the byte limits Q to 255/32, about
        /// 7.97.
        /// </summary>
        public const int Q_X = 0x20;

        /// <summary>
        /// Expects 3 header bytes plus 5 bytes per band; a shorter buffer makes BinaryReader throw
        /// EndOfStreamException.
        /// </summary>
        public DSP_EQ_info(byte[] buf)
        {
            using (MemoryStream ms = new MemoryStream(buf))
            {
                BinaryReader br = new BinaryReader(ms);
                global_gain = br.ReadSByte();
                band_left_size = br.ReadByte();
                band_right_size = br.ReadByte();
                
                int len = band_left_size + band_right_size;
                data = new DSP_EQ_DATA[len];

                for (int i = 0; i < len; i++)
                {
                    data[i] = DSP_EQ_DATA.read(br);
                }
            }

        }

        /// <summary>
        /// A null left channel leaves data null and both counts 0, so toBytes later returns an
        /// empty array.
        /// </summary>
        public DSP_EQ_info(EQ_Data l, EQ_Data r)
        {
            band_left_size = 0;
            band_right_size = 0;
            if(l == null) return;
            global_gain = Convert.ToSByte(l.global_gain_db * 10);
            List<DSP_EQ_DATA> lld = toDED(l);
            List<DSP_EQ_DATA> lrd = toDED(r);

            // A shared channel stores no right bands; band_right_size 0 is what tells
            // get_EQ_Data_R to reuse the left bands.
            if (l.is_same_as_lch)
            {
                lrd.Clear();
            }

            band_left_size = (byte)lld.Count;
            band_right_size = (byte)lrd.Count;

            lld.AddRange(lrd);
            data = lld.ToArray();

        }

        public EQ_Data get_EQ_Data_L()
        {
            EQ_Data eqd = new EQ_Data();
            eqd.global_gain_db = global_gain / (float)GAIN_X;
            // A stored right count of 0 is the only marker of a shared channel.
            eqd.is_same_as_lch = band_right_size == 0;

            for(int i = 0;i < band_left_size; i++)
            {
                DSP_EQ_DATA den = data[i];
                uint fre = den.freq;
                float gain = (float)den.gain / GAIN_X;
                float Q = (float)den.q / Q_X;

                EQ_Data_Item eqItem = eqd.addItem(fre, gain, Q);
                eqItem.type = (uint)den.type;

            }

            return eqd;
        }

        public EQ_Data get_EQ_Data_R()
        {
            // With neither left nor right bands this falls through and returns an EQ_Data that
            // carries only the global gain.
            if(band_left_size>0 && band_right_size == 0)
            {
                return get_EQ_Data_L();
            }

            EQ_Data eqd = new EQ_Data();
            eqd.global_gain_db = global_gain / (float)GAIN_X;

            for (int i = band_left_size; i < band_left_size+band_right_size; i++)
            {
                DSP_EQ_DATA den = data[i];
                uint fre = den.freq;
                float gain = (float)den.gain / GAIN_X;
                float Q = (float)den.q / Q_X;

                EQ_Data_Item eqItem = eqd.addItem(fre, gain, Q);
                eqItem.type = (uint)den.type;

            }

            return eqd;
        }

        public byte[] toBytes()
        {
            if (data == null)
            {
                return new byte[0];
            }

            List<byte> list = new List<byte>();

            list.Add((byte)global_gain);
            list.Add(band_left_size);
            list.Add(band_right_size);

            // Records are written in data order, which keeps the left-then-right layout the byte
            // constructor reads.
            if (band_left_size > 0 || band_right_size > 0)
            {
                foreach (var item in data)
                {
                    list.AddRange(item.toBytes());
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Skips bands with freq 0. Convert rounds each scaled value and throws OverflowException
        /// when it leaves the target range; for example, a gain of 13 dB scales to 130, which
        /// exceeds sbyte's 127.
        /// </summary>
        private List<DSP_EQ_DATA> toDED(EQ_Data eqd)
        {
            List<DSP_EQ_DATA> list_data = new List<DSP_EQ_DATA>();
            if (eqd == null) return list_data;
            foreach (EQ_Data_Item item in eqd.Items)
            {
                if (item.freq > 0)
                {
                    DSP_EQ_DATA ded = new DSP_EQ_DATA();
                    ded.freq = Convert.ToUInt16(item.freq);
                    ded.gain = Convert.ToSByte(item.gain * GAIN_X);
                    ded.q = Convert.ToByte(item.Q * Q_X);
                    ded.type = Convert.ToByte(item.type);
                    list_data.Add(ded);
                }
            }
            return list_data;
        }
    }

    public class DSP_EQ_DATA
    {
        public ushort freq;
        public sbyte gain;
        public byte q;
        public byte type;
        /// <summary>
        /// Reads a 5-byte record: freq as a little-endian ushort, then the gain, q and type bytes,
        /// in the same order toBytes writes them.
        /// </summary>
        public static DSP_EQ_DATA read(BinaryReader br)
        {
            return new DSP_EQ_DATA()
            {
                freq = br.ReadUInt16(),
                gain = br.ReadSByte(),
                q = br.ReadByte(),
                type = br.ReadByte()
            };
        }

        public byte[] toBytes()
        {
            List<byte> list = new List<byte>();
            list.AddRange(BitConverter.GetBytes(freq));
            list.Add((byte)gain);
            list.Add(q);
            list.Add(type);
            return list.ToArray();
        }

    }
}
