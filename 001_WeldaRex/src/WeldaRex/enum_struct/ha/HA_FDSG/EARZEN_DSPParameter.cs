/*
 * Holds the EARZEN parameter block as fields and converts it to and from bytes, 81 when every
 * array has its declared length. The byte[] constructor reads fields in wire order through one
 * BinaryReader and hands that reader to EARZEN_Mode_Table.read four times, so each table takes the
 * next 12 bytes. toBinaryData writes the same fields in the same order, so reading and writing
 * must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldaRex.enum_struct.ha.HA_FDSG
{
    public class EARZEN_DSPParameter
    {
        public byte[] eARZEN_version = new byte[3];
        public byte Mode_Count;  //[3:0]     
        public byte Mode_Index;    // [7:4]
        public EARZEN_Mode_Table Mode_0;
        public EARZEN_Mode_Table Mode_1;
        public EARZEN_Mode_Table Mode_2;
        public EARZEN_Mode_Table Mode_3;
        public byte Mode_Index_plus;
        public byte Zen_Mode_Index_Power_On;  //[0]
        public byte[] Reserved = new byte[27];
        private LogBinMsg _log = LogBinMsg.getLog();

        public EARZEN_DSPParameter()
        {
            eARZEN_version = new byte[3];
            Mode_Count = 4;
            Mode_Index = 0;
            Mode_0 = new EARZEN_Mode_Table();
            Mode_0.Zen_Frequency = 0;
            Mode_1 = new EARZEN_Mode_Table();
            Mode_1.Zen_Frequency = 200;
            Mode_2 = new EARZEN_Mode_Table();
            Mode_2.Zen_Frequency = 400;
            Mode_3 = new EARZEN_Mode_Table();
            Mode_3.Zen_Frequency = 800;
            Mode_Index_plus = 0;
            Zen_Mode_Index_Power_On = 0;
            for (int i = 0; i < Reserved.Length; i++)
            {
                Reserved[i] = 0;
            }
        }

        public EARZEN_DSPParameter(byte[] data)
        {
            // Runs after the field initializers, so their default arrays are dropped, and every
            // nulled field is set again from the reader. A short buffer makes ReadByte or
            // ReadUInt16 throw EndOfStreamException, while ReadBytes just returns fewer bytes.
            clear();
            System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
            this.eARZEN_version = br.ReadBytes(3);
            // One byte carries two nibbles: 0x24 decodes to Mode_Count 4 and Mode_Index 2.
            byte b = br.ReadByte();                  //[3:0] & [7:4]
            this.Mode_Count = (byte)(b & 0xF);          //[3:0]         
            this.Mode_Index = (byte)((b >> 4) & 0xF);    // [7:4]
            // Each call advances the shared reader by 12 bytes, so the tables come from offsets 4,
            // 16, 28 and 40.
            this.Mode_0 = EARZEN_Mode_Table.read(br);
            this.Mode_1 = EARZEN_Mode_Table.read(br);
            this.Mode_2 = EARZEN_Mode_Table.read(br);
            this.Mode_3 = EARZEN_Mode_Table.read(br);
            this.Mode_Index_plus = br.ReadByte();
            b = br.ReadByte();      // [0]
            // Only bit 0 is kept, and the other seven bits are written back as zero.
            this.Zen_Mode_Index_Power_On = (byte)(b & 0x01);  //[0]
            this.Reserved = br.ReadBytes(27);  // 27
        }

        private void clear()
        {
            eARZEN_version = null;
            Mode_0 = null;
            Mode_1 = null;
            Mode_2 = null;
            Mode_3 = null;
        }

        internal byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            dataList.AddRange(eARZEN_version);
            // Masking to four bits keeps Mode_Index out of the Mode_Count nibble; a Mode_Count of
            // 17 is written as 1.
            byte b = (byte)(this.Mode_Count & 0xF);
            b |= (byte)((this.Mode_Index & 0xF) << 4);   // [7:4]
            dataList.Add(b);
            dataList.AddRange(Mode_0.toBinaryData());
            dataList.AddRange(Mode_1.toBinaryData());
            dataList.AddRange(Mode_2.toBinaryData());
            dataList.AddRange(Mode_3.toBinaryData());
            dataList.Add(this.Mode_Index_plus);
            b = (byte)(0x01 & this.Zen_Mode_Index_Power_On);
            dataList.Add(b);
            dataList.AddRange(Reserved);
            System.Console.WriteLine("total EARZEN_DSPParameter size = " + dataList.Count.ToString());
            _log.log("total EARZEN_DSPParameter size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }

    /// <summary>
    /// One 12-byte mode entry: a 16-bit frequency followed by 10 reserved bytes, in that order on
    /// both read and write.
    /// </summary>
    public class EARZEN_Mode_Table
    {
        public ushort Zen_Frequency;      //16 bit [15: 0]
        public byte[] Reserved = new byte[10];

        public EARZEN_Mode_Table()
        {
            Zen_Frequency = 0;           //16 bit [15: 0]
            for (int i = 0; i < Reserved.Length; i++)
            {
                Reserved[i] = 0;
            }
        }

        public static EARZEN_Mode_Table read(System.IO.BinaryReader br)
        {
            EARZEN_Mode_Table m = new EARZEN_Mode_Table();
            m.Zen_Frequency = br.ReadUInt16();
            m.Reserved = br.ReadBytes(10);
            return m;
        }

        public byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            // BitConverter uses host byte order while ReadUInt16 reads little-endian, so the round
            // trip matches on little-endian hosts; there 200 becomes 0xC8, 0x00.
            dataList.AddRange(BitConverter.GetBytes(this.Zen_Frequency));
            dataList.AddRange(Reserved);
            System.Console.WriteLine("EARZEN_Mode_Table size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }
}
