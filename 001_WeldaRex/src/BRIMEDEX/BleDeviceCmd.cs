/*
 * Flattens WDRC settings into one ordered list of ints. The list holds the target frequency first,
 * then each band's eleven values in list order, then the afc performance value, then every PEQ
 * value, then seven zeros. The receiver reads values by position, so reordering any step changes
 * the meaning of every later value.
 */
namespace BRIMEDEX
{
    public class WDRCEntity
    {
        public int mfaTargetFrequency { get; set; }
        public int afcPerformance { get; set; }

        // WDRC table P
        public System.Collections.Generic.List<WDRCFreqEntity> wdrcTb { get; set; }
        public System.Collections.Generic.List<int> peqTb { get; set; }

        /// <summary>
        /// Output length is 1 + 11 × bands + 1 + PEQ count + 7. For example, 2 bands and 3 PEQ
        /// values give 1 + 22 + 1 + 3 + 7 = 34. A null wdrcTb or peqTb throws instead of being
        /// skipped.
        /// </summary>
        internal System.Collections.Generic.List<int> toListData()
        {
            System.Collections.Generic.List<int> listValue=new System.Collections.Generic.List<int>();
            listValue.Add(mfaTargetFrequency);
            foreach(var wdrc in this.wdrcTb)
            {
                listValue.AddRange(wdrc.toListData());
            }
            listValue.Add(afcPerformance);
            listValue.AddRange(this.peqTb);
            // Fixed trailing padding of seven zeros, always appended.
            var pendingAdd = new System.Collections.Generic.List<int> { 0, 0, 0, 0, 0, 0, 0 };
            listValue.AddRange(pendingAdd);
            return listValue;
        }
    }

    public class WDRCFreqEntity
    {
        public int attack { get; set; }
        public int release { get; set; }
        public int input0 { get; set; }
        public int gain0 { get; set; }
        public int input1 { get; set; }
        public int gain1 { get; set; }
        public int input2 { get; set; }
        public int gain2 { get; set; }
        public int input3 { get; set; }
        public int gain3 { get; set; }
        public int mpo { get; set; }

        /// <summary>
        /// Each band always yields exactly eleven values: attack, release, four input/gain pairs,
        /// then mpo.
        /// </summary>
        internal System.Collections.Generic.List<int> toListData()
        {
            return new System.Collections.Generic.List<int> {
                attack, release, input0, gain0, input1, gain1, input2, gain2, input3, gain3, mpo
            };
        }
    }
}
