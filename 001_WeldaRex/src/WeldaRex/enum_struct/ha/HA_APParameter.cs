using System;
using System.Collections.Generic;
using System.IO;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// The hearing-aid MCU (AP) parameters, 100 bytes, read and written section by section in one
    /// fixed order (layout taken from the scrambled copy, Consumers/IssuerResolverConsumer). The
    /// field names there are scrambled, so fields are named by their place: B = a whole byte,
    /// F = a bit field (bit position and width in the comment).
    /// </summary>
    public class HA_APParameter
    {
        /// <summary>A section of bit fields and bytes: each entry is (byte index, bit, width); width 8 is a whole byte.</summary>
        public class Section
        {
            public readonly int[][] Layout;
            public readonly byte[] Value;

            public Section(int[][] layout, params byte[] defaults)
            {
                Layout = layout;
                Value = new byte[layout.Length];
                Array.Copy(defaults, Value, Math.Min(defaults.Length, Value.Length));
            }

            public int Size
            {
                get { int n = 0; foreach (var f in Layout) n = Math.Max(n, f[0] + 1); return n; }
            }

            public void Read(BinaryReader br)
            {
                byte[] b = br.ReadBytes(Size);
                if (b.Length < Size) throw new EndOfStreamException();
                for (int i = 0; i < Layout.Length; i++)
                {
                    Value[i] = (byte)((b[Layout[i][0]] >> Layout[i][1]) & ((1 << Layout[i][2]) - 1));
                }
            }

            public byte[] ToBytes()
            {
                byte[] b = new byte[Size];
                for (int i = 0; i < Layout.Length; i++)
                {
                    b[Layout[i][0]] |= (byte)((Value[i] & ((1 << Layout[i][2]) - 1)) << Layout[i][1]);
                }
                return b;
            }
        }

        static int[] F(int index, int bit, int width) { return new[] { index, bit, width }; }
        static int[] B(int index) { return new[] { index, 0, 8 }; }

        /// <summary>15 bytes; bytes 8..11 are one little-endian uint (four whole bytes here).</summary>
        public Section MCU_Param_System = new Section(new[] { F(0, 0, 1), F(0, 1, 1), B(1), F(2, 0, 1), F(2, 1, 1), F(2, 2, 1),
            B(3), B(4), B(5), B(6), B(7), B(8), B(9), B(10), B(11), B(12), B(13), F(14, 0, 1) },
            1, 1, 0, 0, 0, 0, 0, 6, 2, 0, 0, 0, 0, 0, 0, 3, 3, 0);
        public Section MCU_Param_Byte5 = new Section(new[] { B(0), B(1), B(2), B(3), B(4) });
        /// <summary>Eight modes of three bytes: five flags and a 3-bit value, then two bytes.</summary>
        public List<Section> MCU_Param_Mode = new List<Section>();
        public Section MCU_Param_Switch = new Section(new[] { F(0, 0, 1), F(0, 1, 1), F(0, 2, 1), F(0, 3, 1), F(0, 4, 4) }, 1, 1, 1, 1, 0);
        public Section MCU_Param_Level = new Section(new[] { F(0, 0, 1), F(0, 1, 4), F(0, 5, 3), F(1, 0, 2), F(2, 0, 1), F(2, 1, 4), F(2, 5, 3),
            F(3, 0, 2), F(4, 0, 1), F(4, 1, 1) }, 1, 3, 0, 2, 1, 3, 0, 2, 0, 0);
        public Section MCU_Param_Byte2 = new Section(new[] { B(0), B(1) });
        public HA_User_EQ MCU_Param_User_EQ = new HA_User_EQ();
        public Section MCU_Param_Flags8 = new Section(new[] { F(0, 0, 1), F(0, 1, 1), F(0, 2, 1), F(0, 3, 1), F(0, 4, 1), F(0, 5, 1), F(0, 6, 1), F(0, 7, 1), B(1), B(2) });
        public Section MCU_Param_Flags5a = new Section(new[] { F(0, 0, 1), F(0, 1, 1), F(0, 2, 1), F(0, 3, 1), F(0, 4, 1), F(0, 5, 3), B(1), B(2) });
        public Section MCU_Param_Flags5b = new Section(new[] { F(0, 0, 1), F(0, 1, 1), F(0, 2, 1), F(0, 3, 1), F(0, 4, 1), F(0, 5, 3), B(1), B(2) });
        public Section MCU_Param_Tail = new Section(new[] { B(0), B(1) });

        private static Section newMode()
        {
            return new Section(new[] { F(0, 0, 1), F(0, 1, 1), F(0, 2, 1), F(0, 3, 1), F(0, 4, 1), F(0, 5, 3), B(1), B(2) });
        }

        private IEnumerable<Section> before()
        {
            yield return MCU_Param_System;
            yield return MCU_Param_Byte5;
            foreach (var m in MCU_Param_Mode) yield return m;
            yield return MCU_Param_Switch;
            yield return MCU_Param_Level;
            yield return MCU_Param_Byte2;
        }

        private IEnumerable<Section> after()
        {
            yield return MCU_Param_Flags8;
            yield return MCU_Param_Flags5a;
            yield return MCU_Param_Flags5b;
            yield return MCU_Param_Tail;
        }

        /// <summary>Defaults: mode 1 packs to 0x30, mode 2 to 0x9F.</summary>
        public HA_APParameter()
        {
            for (int i = 0; i < 8; i++) MCU_Param_Mode.Add(newMode());
            MCU_Param_Mode[0].Value[4] = 1;
            MCU_Param_Mode[0].Value[5] = 1;
            for (int i = 0; i < 5; i++) MCU_Param_Mode[1].Value[i] = 1;
            MCU_Param_Mode[1].Value[5] = 4;
        }

        /// <summary>Reads the sections in order; a short buffer throws EndOfStreamException.</summary>
        public HA_APParameter(byte[] data) : this()
        {
            using (var br = new BinaryReader(new MemoryStream(data)))
            {
                foreach (var s in before()) s.Read(br);
                MCU_Param_User_EQ = new HA_User_EQ(br);
                foreach (var s in after()) s.Read(br);
            }
        }

        public byte[] toBinaryData()
        {
            var list = new List<byte>();
            foreach (var s in before()) list.AddRange(s.ToBytes());
            list.AddRange(MCU_Param_User_EQ.toBinaryData());
            foreach (var s in after()) list.AddRange(s.ToBytes());
            Console.WriteLine("HA_APParameter size = " + list.Count);
            LogBinMsg.getLog().log("HA_APParameter size = " + list.Count);
            return list.ToArray();
        }

        /// <summary>The mode's flag byte followed by two zero bytes; index must be 0..7.</summary>
        public byte[] GetCommandModetable(int index)
        {
            return new byte[] { MCU_Param_Mode[index].ToBytes()[0], 0, 0 };
        }
    }

    /// <summary>
    /// User EQ: a flag byte (two flags), then left and right curves of one overall and 17 band
    /// gains (signed bytes).
    /// </summary>
    public class HA_User_EQ
    {
        public byte Switch_L, Switch_R;
        public HA_Table.HA_Element_Group _EQ_L, _EQ_R;

        public HA_User_EQ()
        {
            _EQ_L = (HA_Table.HA_Element_Group)HA_Table.AddGroupElement("User EQ L", "Group", new byte[18]);
            _EQ_R = (HA_Table.HA_Element_Group)HA_Table.AddGroupElement("User EQ R", "Group", new byte[18]);
        }

        public HA_User_EQ(BinaryReader br)
        {
            byte k = br.ReadByte();
            Switch_L = (byte)(k & 1);
            Switch_R = (byte)((k >> 1) & 1);
            _EQ_L = (HA_Table.HA_Element_Group)HA_Table.AddGroupElement("User EQ L", "Group", br.ReadBytes(18));
            _EQ_R = (HA_Table.HA_Element_Group)HA_Table.AddGroupElement("User EQ R", "Group", br.ReadBytes(18));
        }

        public byte[] toBinaryData()
        {
            var list = new List<byte> { (byte)((Switch_L & 1) | (Switch_R & 1) << 1) };
            list.AddRange(_EQ_L.GetBytes());
            list.AddRange(_EQ_R.GetBytes());
            return list.ToArray();
        }
    }
}
