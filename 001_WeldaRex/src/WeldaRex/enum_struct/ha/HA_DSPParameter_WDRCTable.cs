/*
 * Holds up to 16 WDRC level groups, each built from a raw block of size_of_element bytes, using
 * 198 for the current layout or 189 for the shorter one. The parsing constructor splits input into
 * consecutive blocks and stores each one under the name "DSP Param WDRC Level n". toImageData
 * concatenates only the first number_of_element outputtable groups. elementsupgrade pads
 * 189-layout groups with 9 entries. elementsupgradeV12 turns each group's values into 17
 * eleven-value knee-point records and writes the computed result back into entry 188.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WeldaRex.enum_struct;
using WeldaRex.enum_struct.ha;
using static WeldaRex.enum_struct.ha.HA_Table;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// DSP table
    /// </summary>
    public class HA_DSPParameter_WDRCTable : HA_Table
    {
        /// <summary>
        /// Block length of the current layout, 9 more than P1_size_of_element. That matches the
        /// nine entries elementsupgrade appends and Peqextendlength.
        /// </summary>
        public const int P2_size_of_element = 198;          //每個 WDRC 集合數量(每個element數量)
        public const int P1_size_of_element = 189;          //每個 WDRC 集合數量(每個element數量)
        public const int max_element = 16;
        /// <summary>
        /// Trailing PEQ extension entries (8 bands plus one reserved) that ConverttoWDRCFreqEntity
        /// keeps out of its knee-point records.
        /// </summary>
        private const int Peqextendlength = 9;
        private LogBinMsg _log = LogBinMsg.getLog();
        public int size_of_element = HA_DSPParameter_WDRCTable.P2_size_of_element;
        public int number_of_element = max_element;  //每個 WDRC 集合數量(table數量)
        public HA_DSPParameter_WDRCTable()
        {

            enable_element_v1();
        }

        /// <summary>
        /// These fields are assigned only after the base constructor runs, so during that call they
        /// still hold their initializers, 198 and 16. Any size other than 198 is read through
        /// ReadBody_EXV2 and skips enable_element_v2.
        /// </summary>
        public HA_DSPParameter_WDRCTable(byte[] data, byte number_of_element, ushort size_of_element) : base(number_of_element, size_of_element)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(data));

            this.size_of_element = size_of_element;
            this.number_of_element = number_of_element;

            enable_element_v1();

            if (size_of_element != P2_size_of_element)   //switch further to size_of_element P1_size_of_element=189 or P2_size_of_element=198
            {
                ReadBody_EXV2(br);
            }
            else
            {
                ReadBody(br);
                enable_element_v2();
            }
        }

        public override void default_val(byte number_of_element = 0, ushort size_of_element = 0)
        {
            for (int n = 0; n < number_of_element; n++)
            {
                byte[] b = new byte[size_of_element];
                this._hA_Elements.Add(AddWDRCTElement("DSP Param WDRC Level " + (n + 1).ToString(), "HA_Element_Group_WDRCT", b));
            }

            // Size 0 is the default-argument case: the first loop then creates zero-length blocks,
            // and the fill-up uses 198 bytes. Example: (4, 189) yields 4 + 12 = 16 blocks of 189
            // bytes, while (20, 189) yields 20 blocks and the fill loop runs zero times.
            if (size_of_element == 0)
            {
                for (int n = number_of_element; n < max_element; n++)   //將16個WDRC都建表
                {
                    byte[] b = new byte[P2_size_of_element];
                    this._hA_Elements.Add(AddWDRCTElement("DSP Param WDRC Level " + (n + 1).ToString(), "HA_Element_Group_WDRCT", b));
                }
            }
            else
            {
                for (int n = number_of_element; n < max_element; n++)   //將16個WDRC都建表
                {
                    byte[] b = new byte[size_of_element];
                    _hA_Elements.Add(AddWDRCTElement("DSP Param WDRC Level " + (n + 1).ToString(), "HA_Element_Group_WDRCT", b));
                }
            }

            // The cast throws InvalidCastException if the list holds an element of any other type,
            // including elements added before this call.
            foreach (HA_Element h in this._hA_Elements)
            {
                HA_Element_Group_WDRCT item = (HA_Element_Group_WDRCT)h;
                item.default_value();       //套用table
            }

            set_enable_element_list();

        }

        /// <summary>
        /// Reads number_of_element consecutive blocks of size_of_element bytes into levels 1..n by
        /// name. Disposing br also disposes its MemoryStream. ReadBytes returns a shorter array
        /// when the data ends early.
        /// </summary>
        private void ReadBody_EXV2(BinaryReader br)
        {
            using (br)
            {
                for (int i = 0; i < number_of_element; i++)
                {
                    byte[] subdata = br.ReadBytes(size_of_element);
                    UpdateElementValue("DSP Param WDRC Level " + (i + 1).ToString(), "HA_Element_Group_WDRCT", subdata);
                }
            }
        }

        /// <summary>
        /// Splits the data into blocks the same way as ReadBody_EXV2, but returns at once on a null
        /// reader.
        /// </summary>
        public override void ReadBody(BinaryReader br)
        {
            if (br == null)
                return;

            using (br)
            {
                for (int i = 0; i < number_of_element; i++)
                {
                    byte[] subdata = br.ReadBytes(size_of_element);
                    UpdateElementValue("DSP Param WDRC Level " + (i + 1).ToString(), "HA_Element_Group_WDRCT", subdata);
                }
            }
        }

        /// <summary>
        /// Uses the same names default_val creates, so only the first number_of_element levels are
        /// listed as enabled.
        /// </summary>
        public override void set_enable_element_list()
        {
            _ele_v1s.Clear();
            for (int i = 0; i < number_of_element; i++)
            {
                _ele_v1s.Add("DSP Param WDRC Level " + (i + 1).ToString());
            }
        }

        public override void CheckSize()
        {
        }

        /// <summary>
        /// Elements past number_of_element stay in the list but are never emitted. The logged size
        /// is the total byte count; for example, if four outputtable groups each return 198 bytes,
        /// the size is 792.
        /// </summary>
        public override List<byte> toImageData()
        {
            CheckSize();
            Console.WriteLine("--------------------------");

            _log.log("--------------WDRC table-----------------");
            List<byte> d = new List<byte>();
            for (int i = 0; i < _hA_Elements.Count; i++)
            {
                if (i < number_of_element)
                {
                    HA_Element e = _hA_Elements[i];
                    if (e.CanOutput)
                    {
                        d.AddRange(e.GetBytes());
                        Console.WriteLine("name: " + e.name_ + ", value: " + e.GetValueString() + ", type: " + e.type_);
                    }
                }

            }
            _log.log("WDRCT number_of_element = " + number_of_element.ToString());
            _log.log("WDRCT size = " + d.Count.ToString());
            _log.log("--------------WDRC table-----------------");
            Console.WriteLine("WDRCT number_of_element = " + number_of_element.ToString());
            Console.WriteLine("WDRCT size = " + d.Count.ToString());
            Console.WriteLine("--------------------------");
            return d;
        }

        /// <summary>
        /// idx is zero-based, so 0 is Level 1. An index outside the list throws
        /// ArgumentOutOfRangeException. Neither CanOutput nor number_of_element is checked here.
        /// </summary>
        public byte[] GetCommandWDRCTtable(int idx)
        {
            return _hA_Elements[idx].GetBytes();
        }
        public void elementsupgrade()//use with WDRC 189
        {
            foreach (HA_Element ele in this._hA_Elements)
            {
                HA_Element_Group_WDRCT ele1 = (HA_Element_Group_WDRCT)ele;
                // A group with exactly 189 entries grows to 198, so a later call skips it. A group
                // with fewer than 189 entries can be padded again on another call.
                if (ele1._vs.Count <= P1_size_of_element)
                {
                    for (int i = 1; i <= 8; i++)
                    {
                        HA_Element HEQ1 = null;
                        HEQ1 = new HA_Element_SB() { name_ = "Level PEQ Band_" + i.ToString() };
                        HEQ1.SetValueS(0);
                        ele1._vs.Add(HEQ1);
                    }
                    HA_Element Re = new HA_Element_UB { name_ = "Reserved" };
                    Re.SetValue((uint)(0));
                    ele1._vs.Add(Re);
                }
            }



        }
        public List<BRIMEDEX.WDRCFreqEntity> ConverttoWDRCFreqEntity(List<int> _EQelement)
        {
            BRIMEDEX.WDRCFreqEntity WDRCTable = new BRIMEDEX.WDRCFreqEntity();
            List<BRIMEDEX.WDRCFreqEntity> WDRCTable1 = new List<BRIMEDEX.WDRCFreqEntity>();
            // The loop skips index 0 and stops before Count-10. For 198 values the limit is 188,
            // so aa runs 1, 12, ..., 177, which gives 17 records covering indices 1 to 187. Lists
            // of 188 to 198 values all give 17 records.
            for (int aa = 1; aa < (_EQelement.Count-Peqextendlength-1); aa = aa + 11)
            {

                WDRCTable = new BRIMEDEX.WDRCFreqEntity();

                WDRCTable.attack = _EQelement[aa];
                WDRCTable.release = _EQelement[aa+1];

                WDRCTable.input0 = _EQelement[aa + 2];
                WDRCTable.gain0 = _EQelement[aa + 3];

                WDRCTable.input1 = _EQelement[aa + 4];
                WDRCTable.gain1 = _EQelement[aa + 5];

                WDRCTable.input2 = _EQelement[aa + 6];
                WDRCTable.gain2 = _EQelement[aa + 7];

                WDRCTable.input3 = _EQelement[aa + 8];
                WDRCTable.gain3 = _EQelement[aa + 9];

                WDRCTable.mpo = _EQelement[aa + 10];

                WDRCTable1.Add(WDRCTable);
            }
            return WDRCTable1;
        }
        public int GetAFCVoiceQabyWDRC(List<BRIMEDEX.WDRCFreqEntity> wdrcTb)
        {
            try
            {
                int vqABit = 11;
                double gain = 0;

                // Exactly 17 records are required. A wrong count throws, which the catch logs and
                // rethrows.
                if (wdrcTb.Count != 17)
                {
                    throw new Exception("WDRC Table formate error");
                }


                List<double> gainlicst = new List<double>();
                // Only records 3 through 8, six in all, feed the average.
                for (int i = 3; i <= 8; i++)
                {
                    //crossCalculate 50
                    if (wdrcTb[i].input3 >= 50)
                    {
                        gain = wdrcTb[i].gain3;
                    }
                    else if (wdrcTb[i].input2 >= 50)
                    {
                        // Reaching this branch means input3 < 50 <= input2, so the denominator is
                        // positive. The result is the gain at input 50, interpolated linearly
                        // between (input3, gain3) and (input2, gain2). The next two branches do
                        // the same for the earlier point pairs.
                        gain = wdrcTb[i].gain2 - ((double)(wdrcTb[i].input2 - 50) *
                            (double)(wdrcTb[i].gain2 - wdrcTb[i].gain3) / (wdrcTb[i].input2 - wdrcTb[i].input3));
                    }
                    else if (wdrcTb[i].input1 >= 50)
                    {
                        gain = wdrcTb[i].gain1 - ((double)(wdrcTb[i].input1 - 50) *
                            (double)(wdrcTb[i].gain1 - wdrcTb[i].gain2) / (wdrcTb[i].input1 - wdrcTb[i].input2));
                    }
                    else if (wdrcTb[i].input0 >= 50)
                    {
                        gain = wdrcTb[i].gain0 - ((double)(wdrcTb[i].input0 - 50) *
                            (double)(wdrcTb[i].gain0 - wdrcTb[i].gain1) / (wdrcTb[i].input0 - wdrcTb[i].input1));
                    }
                    else
                    {
                        // All four inputs are below 50, so gain0 is extended with slope 1 from
                        // input0, giving input0 + gain0 - 50.
                        gain = wdrcTb[i].input0 + wdrcTb[i].gain0 - 50;
                    }
                    gainlicst.Add(gain);
                }

                // Maps the average gain linearly onto the value. Example: an average of 16.25
                // gives 1.25*2/5 + 11 = 11.5, which rounds away from zero to 12. An average of 30
                // gives 17.
                vqABit = Convert.ToInt32(Math.Round((gainlicst.Average() - 15) * 2 / 5 + 11, 0, MidpointRounding.AwayFromZero));

                // Clamps the result to 11..25. Averages at or above about 50 give 25, and averages
                // at or below about 15 give 11.
                if (vqABit > 25)
                {
                    vqABit = 25;
                }
                else if (vqABit < 11)
                {
                    vqABit = 11;
                }

                return vqABit;
            }
            catch (Exception e)
            {
                _log.writeError(e);
                throw e;
            }
        }

        /// <summary>
        /// Each group needs between 189 and 198 entries. Fewer than 189 leaves index 188 out of
        /// range, and more than 198 yields 18 records, which the 17-record check rejects.
        /// </summary>
        internal void elementsupgradeV12()
        {
            foreach (HA_Element ele in this._hA_Elements)
            {
                HA_Element_Group_WDRCT ele1 = (HA_Element_Group_WDRCT)ele;
                List<int> _EQelement = new List<int>();
                foreach (HA_Element ele2 in ele1._vs)
                {
                    _EQelement.Add(ele2.GetValueUI());
                }
                // Index 188 lies after the records, which use indices 1 to 187, so overwriting it
                // does not change the values it was computed from.
                _EQelement[188] = GetAFCVoiceQabyWDRC(ConverttoWDRCFreqEntity(_EQelement));
                ele1._vs[188].SetValueUI(_EQelement[188]);// re-assign EQ element [188] (AFCVoiceQa)
            }
        }
    }
}
