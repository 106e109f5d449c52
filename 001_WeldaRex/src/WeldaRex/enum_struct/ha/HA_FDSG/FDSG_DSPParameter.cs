/*
 * Defines the FDSG parameter records and their byte layouts. FDSG_DSPParameter is a 3-byte
 * version, a 4-byte FDSG_CUST_SETTING and a 12-byte FDSG_DEFAULT_SETTING, 19 bytes in all.
 * FDSG_DSPParameter_MODETable is seven 39-byte FDSG_Wave_Mode entries plus 39 reserved bytes, 312
 * in all. Each byte[] constructor or static read pulls fields from one BinaryReader in wire order,
 * and the matching toBinaryData appends them in that same order, so a field added on one side must
 * be added on the other at the same position. Several small fields are packed as bit groups inside
 * one byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace WeldaRex.enum_struct.ha.HA_FDSG
{
    public class FDSG_DSPParameter
    {
        public byte[] fDSG_version = new byte[3];
        public FDSG_CUST_SETTING fDSG_Cust_Setting;
        public FDSG_DEFAULT_SETTING fDSG_Default_Setting;
        private LogBinMsg _log = LogBinMsg.getLog();

        public FDSG_DSPParameter()
        {
            fDSG_version = new byte[3];
            fDSG_Cust_Setting = new FDSG_CUST_SETTING();
            fDSG_Default_Setting = new FDSG_DEFAULT_SETTING();
        }

        public FDSG_DSPParameter(byte[] data)
        {
            // Runs after the field initializers, and each nulled field is reassigned from the
            // reader next. If data ends early, ReadByte throws EndOfStreamException, while
            // ReadBytes returns a version shorter than three bytes.
            clear();
            System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
            this.fDSG_version = br.ReadBytes(3);
            // FDSG_CUST_SETTING.read consumes bytes 3 to 6, then FDSG_DEFAULT_SETTING.read
            // continues from byte 7 on the same reader.
            this.fDSG_Cust_Setting = FDSG_CUST_SETTING.read(br);
            this.fDSG_Default_Setting = FDSG_DEFAULT_SETTING.read(br);
        }

        private void clear()
        {
            fDSG_version = null;
            this.fDSG_Cust_Setting = null;
        }

        internal byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            Console.WriteLine("fDSG_version size = " + fDSG_version.Length.ToString());
            dataList.AddRange(fDSG_version);
            dataList.AddRange(fDSG_Cust_Setting.toBinaryData());
            dataList.AddRange(fDSG_Default_Setting.toBinaryData());
            System.Console.WriteLine("total FDSG_DSPParameter size = " + dataList.Count.ToString());
            _log.log("total FDSG_DSPParameter size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }

    /// <summary>
    /// Four-byte record: one byte holding two nibbles, then three reserved bytes.
    /// </summary>
    public class FDSG_CUST_SETTING
    {
        public byte Mode_Count;   //[3:0]
        public byte User_Mode_Index;     // [7:4]
        public byte[] Reserved = new byte[3];

        public FDSG_CUST_SETTING()
        {
            // These defaults pack to 0x34, with 4 in the low nibble and 3 in the high nibble.
            Mode_Count = 4;
            User_Mode_Index = 3;
            for (int i = 0; i < Reserved.Length; i++)
            {
                Reserved[i] = 0;
            }
        }

        /// <summary>
        /// Consumes exactly four bytes from the caller's reader and leaves the reader open.
        /// </summary>
        public static FDSG_CUST_SETTING read(BinaryReader br)
        {
            FDSG_CUST_SETTING m = new FDSG_CUST_SETTING();
            byte b = br.ReadByte();
            // The low nibble is the count and the high nibble the index, so 0x34 gives Mode_Count
            // 4 and User_Mode_Index 3.
            m.Mode_Count = (byte)(b & 0x0F);
            m.User_Mode_Index = (byte)((b >> 4) & 0x0F);
            m.Reserved = br.ReadBytes(3);
            return m;
        }

        public byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            // Each value is masked to four bits so it cannot overwrite the other nibble; a
            // Mode_Count of 18 is written as 2.
            byte b = (byte)(this.Mode_Count & 0x0F);
            b |= (byte)((this.User_Mode_Index & 0x0F) << 4);
            dataList.Add(b);
            dataList.AddRange(Reserved);
            System.Console.WriteLine("FDSG_CUST_SETTING size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }

    /// <summary>
    /// Twelve-byte record: three bytes of packed bit fields, then the two gains, Mode_Index and six
    /// reserved bytes. The reserved bit groups are kept in their own fields, so read followed by
    /// toBinaryData gives back the same bytes.
    /// </summary>
    public class FDSG_DEFAULT_SETTING
    {
        public byte FDSG_Switch;   //[0:0]
        public byte Switch_Storage_Behavior;     // [2:1]
        public byte Reserved_0;    //[7:3]


        public byte Mix_A2DP;   //[0:0]
        public byte Mix_SCO;     // [1:1]
        public byte Reserved_1;    //[7:2]

        public byte Mode_Storage_Bbehavior;   // [0:0]
        public byte Reserved_2;     // [7:1]

        public byte FDSG_DA_Gain;
        public byte FDSG_Digital_Gain;
        public byte Mode_Index;
        public byte[] Reserved_3 = new byte[6];
        /// <summary>
        /// With these defaults the three packed bytes come out as 0x00, 0x01 and 0x00, followed by
        /// gains 5 and 0.
        /// </summary>
        public FDSG_DEFAULT_SETTING()
        {
            FDSG_Switch = 0;
            Switch_Storage_Behavior = 0;
            Reserved_0 = 0;
            Mix_A2DP = 1;
            Mix_SCO = 0;
            Reserved_1 = 0;
            Mode_Storage_Bbehavior = 0;
            Reserved_2 = 0;
            FDSG_DA_Gain = 5;
            FDSG_Digital_Gain = 0;
            Mode_Index = 0;
            for (int i = 0; i < Reserved_3.Length; i++)
            {
                Reserved_3[i] = 0;
            }
        }

        public static FDSG_DEFAULT_SETTING read(BinaryReader br)
        {
            FDSG_DEFAULT_SETTING m = new FDSG_DEFAULT_SETTING();
            // First byte: bit 0 is FDSG_Switch, bits 1-2 Switch_Storage_Behavior, bits 3-7
            // Reserved_0; 0x0D decodes to 1, 2 and 1.
            byte b = br.ReadByte();
            m.FDSG_Switch = (byte)(b & 0x01);
            m.Switch_Storage_Behavior = (byte)((b >> 1) & 0x03);
            m.Reserved_0 = (byte)((b >> 3) & 31);
            // Second byte: bit 0 Mix_A2DP, bit 1 Mix_SCO, bits 2-7 Reserved_1.
            b = br.ReadByte();
            m.Mix_A2DP = (byte)(b & 0x01);
            m.Mix_SCO = (byte)((b >> 1) & 0x01);
            m.Reserved_1 = (byte)((b >> 2) & 0x3F);
            // Third byte: bit 0 Mode_Storage_Bbehavior, bits 1-7 Reserved_2.
            b = br.ReadByte();
            m.Mode_Storage_Bbehavior = (byte)(b & 0x01);
            m.Reserved_2 = (byte)((b >> 1) & 0x7F);
            m.FDSG_DA_Gain = br.ReadByte();
            m.FDSG_Digital_Gain = br.ReadByte();
            m.Mode_Index = br.ReadByte();
            m.Reserved_3 = br.ReadBytes(6);
            return m;
        }

        public byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            byte b = 0;
            // Each value is masked to its width before shifting so it cannot set a neighbour's
            // bits; Switch_Storage_Behavior 5 keeps only 1, and with FDSG_Switch 1 the byte is
            // 0x03.
            b = (byte)(this.FDSG_Switch & 0x01);
            b |= (byte)((this.Switch_Storage_Behavior & 0x03) << 1);
            b |= (byte)((this.Reserved_0 & 31) << 3);
            dataList.Add(b);
            b = 0;
            b = (byte)(this.Mix_A2DP & 0x01);
            b |= (byte)((this.Mix_SCO & 0x01) << 1);
            b |= (byte)((this.Reserved_1 & 0x3F) << 2);
            dataList.Add(b);
            b = 0;
            b = (byte)(this.Mode_Storage_Bbehavior & 0x01);
            b |= (byte)((this.Reserved_2 & 0x7F) << 1);
            dataList.Add(b);
            dataList.Add(this.FDSG_DA_Gain);
            dataList.Add(this.FDSG_Digital_Gain);
            dataList.Add(this.Mode_Index);
            dataList.AddRange(Reserved_3);
            System.Console.WriteLine("FDSG_DEFAULT_SETTING size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }

    /// <summary>
    /// Seven wave modes back to back, then 39 reserved bytes.
    /// </summary>
    public class FDSG_DSPParameter_MODETable
    {
        public FDSG_Wave_Mode Mode_0;
        public FDSG_Wave_Mode Mode_1;
        public FDSG_Wave_Mode Mode_2;
        public FDSG_Wave_Mode Mode_3;
        public FDSG_Wave_Mode Mode_4;
        public FDSG_Wave_Mode Mode_5;
        public FDSG_Wave_Mode Mode_6;

        public byte[] Reserved = new byte[39];
        private LogBinMsg _log = LogBinMsg.getLog();

        public FDSG_DSPParameter_MODETable()
        {
            Mode_0 = new FDSG_Wave_Mode();
            Mode_1 = new FDSG_Wave_Mode();
            Mode_2 = new FDSG_Wave_Mode();
            Mode_3 = new FDSG_Wave_Mode();
            Mode_4 = new FDSG_Wave_Mode();
            Mode_5 = new FDSG_Wave_Mode();
            Mode_6 = new FDSG_Wave_Mode();

            for (int i = 0; i < Reserved.Length; i++)
            {
                Reserved[i] = 0;
            }
        }

        public FDSG_DSPParameter_MODETable(byte[] data)
        {
            // Reserved is nulled here as well and set again by ReadBytes(39), which yields a
            // shorter array if fewer than 39 bytes remain.
            clear();
            System.IO.BinaryReader br = new System.IO.BinaryReader(new System.IO.MemoryStream(data));
            // Each read advances the reader by 39 bytes, so Mode_0 starts at offset 0, Mode_1 at
            // 39, Mode_6 at 234 and Reserved at 273.
            this.Mode_0 = FDSG_Wave_Mode.read(br);
            this.Mode_1 = FDSG_Wave_Mode.read(br);
            this.Mode_2 = FDSG_Wave_Mode.read(br);
            this.Mode_3 = FDSG_Wave_Mode.read(br);
            this.Mode_4 = FDSG_Wave_Mode.read(br);
            this.Mode_5 = FDSG_Wave_Mode.read(br);
            this.Mode_6 = FDSG_Wave_Mode.read(br);

            this.Reserved = br.ReadBytes(39);
        }

        private void clear()
        {
            Mode_0 = null;
            Mode_1 = null;
            Mode_2 = null;
            Mode_3 = null;
            Mode_4 = null;
            Mode_5 = null;
            Mode_6 = null;
            Reserved = null;
        }

        internal byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            dataList.AddRange(Mode_0.toBinaryData());
            dataList.AddRange(Mode_1.toBinaryData());
            dataList.AddRange(Mode_2.toBinaryData());
            dataList.AddRange(Mode_3.toBinaryData());
            dataList.AddRange(Mode_4.toBinaryData());
            dataList.AddRange(Mode_5.toBinaryData());
            dataList.AddRange(Mode_6.toBinaryData());
            dataList.AddRange(Reserved);
            System.Console.WriteLine("total FDSG_DSPParameter_MODETable size = " + dataList.Count.ToString());
            _log.log("total FDSG_DSPParameter_MODETable size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }

    /// <summary>
    /// One 39-byte wave mode: seven single-byte fields, two 16-bit speed values, thirteen more
    /// single bytes, then 15 reserved bytes. Signed fields travel as their two's-complement byte.
    /// </summary>
    public class FDSG_Wave_Mode
    {
        public byte WaveType;
        public sbyte MaxAmplitude_Mid;
        public byte MaxAmplitude_Range;

        public byte BreakProbability_Ct;
        public sbyte BreakAmplitudeLower;

        public sbyte MinAmplitude_Mid;
        public byte MinAmplitude_Range;

        public Int16 Speed_Mid;
        public UInt16 Speed_Range;

        public byte FallingSpeedScaling_Mid;
        public byte FallingSpeedScaling_Range;
        public byte BreakingSpeedScaling;


        public sbyte BandBehavior2500_Weighting_Mid;
        public byte BandBehavior2500_Weighting_Range;
        public byte BandBehavior2500_BreakScaling;

        public sbyte BandBehavior1000_Weighting_Mid;
        public byte BandBehavior1000_Weighting_Range;
        public byte BandBehavior1000_BreakScaling;

        public sbyte BandBehavior0500_Weighting_Mid;
        public byte BandBehavior0500_Weighting_Range;
        public byte BandBehavior0500_BreakScaling;

        public byte Gain;
        public byte[] Reserved = new byte[15];

        /// <summary>
        /// Default mode values; read starts from these and then overwrites every field from the
        /// stream.
        /// </summary>
        public FDSG_Wave_Mode()
        {
            WaveType = 1;
            MaxAmplitude_Mid = 96;
            MaxAmplitude_Range = 16;

            BreakProbability_Ct = 128;
            BreakAmplitudeLower = 96;

            MinAmplitude_Mid = 24;
            MinAmplitude_Range = 1;

            Speed_Mid = 105;
            Speed_Range = 15;

            FallingSpeedScaling_Mid = 122;
            FallingSpeedScaling_Range = 6;
            BreakingSpeedScaling = 154;


            BandBehavior2500_Weighting_Mid = 26;
            BandBehavior2500_Weighting_Range = 6;
            BandBehavior2500_BreakScaling = 205;

            BandBehavior1000_Weighting_Mid = 38;
            BandBehavior1000_Weighting_Range = 13;
            BandBehavior1000_BreakScaling = 205;

            BandBehavior0500_Weighting_Mid = 99;
            BandBehavior0500_Weighting_Range = 10;
            BandBehavior0500_BreakScaling = 38;

            Gain = 32;
            for (int i = 0; i < Reserved.Length; i++)
            {
                Reserved[i] = 0;
            }
        }

        public static FDSG_Wave_Mode read(BinaryReader br)
        {
            FDSG_Wave_Mode m = new FDSG_Wave_Mode();
            m.WaveType = br.ReadByte();
            // ReadSByte reinterprets the byte as signed, so 0xF6 becomes -10.
            m.MaxAmplitude_Mid = br.ReadSByte();
            m.MaxAmplitude_Range = br.ReadByte();

            m.BreakProbability_Ct = br.ReadByte();
            m.BreakAmplitudeLower = br.ReadSByte();

            m.MinAmplitude_Mid = br.ReadSByte();
            m.MinAmplitude_Range = br.ReadByte();

            // Both speed values are read as 2-byte little-endian numbers at offsets 7-8 and 9-10
            // of the mode.
            m.Speed_Mid = br.ReadInt16();
            m.Speed_Range = br.ReadUInt16();

            m.FallingSpeedScaling_Mid = br.ReadByte();
            m.FallingSpeedScaling_Range = br.ReadByte();
            m.BreakingSpeedScaling = br.ReadByte();


            m.BandBehavior2500_Weighting_Mid = br.ReadSByte();
            m.BandBehavior2500_Weighting_Range = br.ReadByte();
            m.BandBehavior2500_BreakScaling = br.ReadByte();

            m.BandBehavior1000_Weighting_Mid = br.ReadSByte();
            m.BandBehavior1000_Weighting_Range = br.ReadByte();
            m.BandBehavior1000_BreakScaling = br.ReadByte();

            m.BandBehavior0500_Weighting_Mid = br.ReadSByte();
            m.BandBehavior0500_Weighting_Range = br.ReadByte();
            m.BandBehavior0500_BreakScaling = br.ReadByte();

            m.Gain = br.ReadByte();

            // A short buffer leaves Reserved with fewer than 15 bytes, and the mode then
            // serializes to fewer than 39 bytes.
            m.Reserved = br.ReadBytes(15);
            return m;
        }

        public byte[] toBinaryData()
        {
            List<byte> dataList = new List<byte>();
            dataList.Add(this.WaveType);
            // In an unchecked context the cast keeps the bit pattern, so -10 is written as 0xF6
            // and reads back as -10.
            dataList.Add((byte)this.MaxAmplitude_Mid);
            dataList.Add(this.MaxAmplitude_Range);

            dataList.Add(this.BreakProbability_Ct);
            dataList.Add((byte)this.BreakAmplitudeLower);
            dataList.Add((byte)this.MinAmplitude_Mid);
            dataList.Add(this.MinAmplitude_Range);
            // BitConverter writes host byte order and BinaryReader reads little-endian, so the two
            // agree on little-endian hosts, where the default Speed_Mid 105 becomes 0x69, 0x00.
            dataList.AddRange(BitConverter.GetBytes(this.Speed_Mid));
            dataList.AddRange(BitConverter.GetBytes(this.Speed_Range));
            dataList.Add(this.FallingSpeedScaling_Mid);
            dataList.Add(this.FallingSpeedScaling_Range);
            dataList.Add(this.BreakingSpeedScaling);

            dataList.Add((byte)this.BandBehavior2500_Weighting_Mid);
            dataList.Add(this.BandBehavior2500_Weighting_Range);
            dataList.Add(this.BandBehavior2500_BreakScaling);

            dataList.Add((byte)this.BandBehavior1000_Weighting_Mid);
            dataList.Add(this.BandBehavior1000_Weighting_Range);
            dataList.Add(this.BandBehavior1000_BreakScaling);

            dataList.Add((byte)this.BandBehavior0500_Weighting_Mid);
            dataList.Add(this.BandBehavior0500_Weighting_Range);
            dataList.Add(this.BandBehavior0500_BreakScaling);

            dataList.Add(this.Gain);

            dataList.AddRange(Reserved);
            System.Console.WriteLine("FDSG_Wave_Mode size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
        /// <summary>
        /// Serializes the mode passed in rather than this instance, using the same 39-byte layout
        /// as the parameterless overload, and logs that mode's WaveType with the size. A null mode
        /// or a null mode.Reserved makes it throw.
        /// </summary>
        public byte[] toBinaryData(FDSG_Wave_Mode mode)
        {
            List<byte> dataList = new List<byte>();
            dataList.Add(mode.WaveType);
            dataList.Add((byte)mode.MaxAmplitude_Mid);
            dataList.Add(mode.MaxAmplitude_Range);

            dataList.Add(mode.BreakProbability_Ct);
            dataList.Add((byte)mode.BreakAmplitudeLower);
            dataList.Add((byte)mode.MinAmplitude_Mid);
            dataList.Add(mode.MinAmplitude_Range);
            dataList.AddRange(BitConverter.GetBytes(mode.Speed_Mid));
            dataList.AddRange(BitConverter.GetBytes(mode.Speed_Range));
            dataList.Add(mode.FallingSpeedScaling_Mid);
            dataList.Add(mode.FallingSpeedScaling_Range);
            dataList.Add(mode.BreakingSpeedScaling);

            dataList.Add((byte)mode.BandBehavior2500_Weighting_Mid);
            dataList.Add(mode.BandBehavior2500_Weighting_Range);
            dataList.Add(mode.BandBehavior2500_BreakScaling);

            dataList.Add((byte)mode.BandBehavior1000_Weighting_Mid);
            dataList.Add(mode.BandBehavior1000_Weighting_Range);
            dataList.Add(mode.BandBehavior1000_BreakScaling);

            dataList.Add((byte)mode.BandBehavior0500_Weighting_Mid);
            dataList.Add(mode.BandBehavior0500_Weighting_Range);
            dataList.Add(mode.BandBehavior0500_BreakScaling);

            dataList.Add(mode.Gain);

            dataList.AddRange(mode.Reserved);
            System.Console.WriteLine("Type:" + mode.WaveType.ToString() + ",FDSG_Wave_Mode size = " + dataList.Count.ToString());
            return dataList.ToArray();
        }
    }
}
