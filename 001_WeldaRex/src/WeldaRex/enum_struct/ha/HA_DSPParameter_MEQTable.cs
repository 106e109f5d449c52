using System;
using System.Collections.Generic;
using System.IO;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// MEQ table: number_of_element levels of size_of_element bytes (8 levels of 27 by default;
    /// an 18-byte level has no PEQ bands).
    /// </summary>
    public class HA_DSPParameter_MEQTable : HA_Table
    {
        public const int P2_size_of_element = 27;
        public const int P1_size_of_element = 18;
        public const int max_element = 8;
        public int size_of_element = P2_size_of_element;
        public int number_of_element = max_element;

        public HA_DSPParameter_MEQTable()
        {
            enable_element_v1();
        }

        public HA_DSPParameter_MEQTable(byte[] data, byte number_of_element, ushort size_of_element) : base(number_of_element, size_of_element)
        {
            this.size_of_element = size_of_element;
            this.number_of_element = number_of_element;
            enable_element_v1();
            ReadBody(new BinaryReader(new MemoryStream(data)));
        }

        private static string levelName(int i)
        {
            return "DSP Param MEQ Level " + (i + 1).ToString();
        }

        /// <summary>
        /// The given levels take size_of_element bytes; the rest up to 8 take 27 bytes when no size
        /// is given, else the given size.
        /// </summary>
        public override void default_val(byte number_of_element = 0, ushort size_of_element = 0)
        {
            for (int n = 0; n < max_element || n < number_of_element; n++)
            {
                int size = n < number_of_element || size_of_element != 0 ? size_of_element : P2_size_of_element;
                _hA_Elements.Add(AddMEQTElement(levelName(n), "HA_Element_Group_MEQT", new byte[size]));
            }
            set_enable_element_list();
        }

        public override void ReadBody(BinaryReader br)
        {
            if (br == null)
                return;
            using (br)
            {
                for (int i = 0; i < number_of_element; i++)
                {
                    UpdateElementValue(levelName(i), "HA_Element_Group_MEQT", br.ReadBytes(size_of_element));
                }
            }
        }

        public override void set_enable_element_list()
        {
            _ele_v1s.Clear();
            for (int i = 0; i < number_of_element; i++)
            {
                _ele_v1s.Add(levelName(i));
            }
        }

        public override void CheckSize()
        {
        }
    }
}
