/*
 * Manual round-trip and bit-field checks: test loads an HA_Image from disk, edits every left-EQ
 * entry, serializes the image, writes it and parses the new file again. go serializes a default
 * HA_APParameter, writes it and parses the bytes again. The static helpers clear bits in a uint or
 * place a value into a bit range, and bittest prints GetBit results for one byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WeldaRex.enum_struct.ha
{
    public class HATest
    {
        public void test()
        {
            HA_Image i = new HA_Image(File.ReadAllBytes("D:\\ha_img.bin"));

            // Every signed-byte entry of the left EQ table gets 2, so the read-back loop below can
            // show whether that value survives serialization.
            foreach(HA_Table.HA_Element_SB ele in i.APParameter.MCU_Param_User_EQ._EQ_L._vs)
            {
                ele.SetValueUI(2);
            }

            List<byte> bb = i.toImageData();

            Console.WriteLine("AP parameter size="+ i.APParameter.toBinaryData().Count().ToString());
            Console.WriteLine("total size=" + bb.Count().ToString());
            File.WriteAllBytes("D:\\ha_img_new.bin", bb.ToArray());


            HA_Image test = new HA_Image(File.ReadAllBytes("D:\\ha_img_new.bin"));     //read back
            foreach (HA_Table.HA_Element_SB ele in test.APParameter.MCU_Param_User_EQ._EQ_L._vs)  //import ap table
            {
                Console.WriteLine(ele.GetValueUI());
            }
        }

        internal void go()
        {
            HA_APParameter app = new HA_APParameter();

            byte[] data = app.toBinaryData();

            File.WriteAllBytes("D:\\app.bin", data);
            Console.WriteLine("----------------------------------------------------------");
            byte[] mdata = File.ReadAllBytes("D:\\app.bin");

            // Parses the file just written, so calling toBinaryData again runs serialize, parse
            // and serialize on the default layout.
            HA_APParameter app2 = new HA_APParameter(mdata);
            app2.toBinaryData();

            Console.WriteLine("data size=" + mdata.Length.ToString());

        }

        /// <summary>
        /// Extracts width bits starting at bit start, where bit 0 is least significant. The left
        /// shift drops the bits above end because the byte cast truncates, and the right shift
        /// drops the bits below start. Example: start 2, width 3, data 127 gives end 4 and d 3;
        /// 127&lt;&lt;3 = 1016, which truncates to 248, and 248&gt;&gt;5 = 7.
        /// </summary>
        public byte GetBit(int start, int width, byte data)
        {
            int end = start + width - 1;

            int d = 7 - end;
            data = (byte)(data << d);
            data = (byte)(data >> (start + d));
            return data;
        }
        public static uint ClearBit(uint value, int bit)//set 0
        {
            uint mask = ~((uint)1 << bit);
            return value & mask;
        }

        /// <summary>
        /// Clears bits start through end inclusive, one bit at a time. If start &gt; end, the
        /// source comes back unchanged.
        /// </summary>
        public static uint ClearBits(uint source, int start, int end)//設0
        {
            uint mask = source;
            for (int i = start; i <= end; i++)
            {
                mask = ClearBit(mask, i);
            }

            return mask;
        }
        /// <summary>
        /// value is shifted but not masked, so it must fit in end-start+1 bits, or its extra bits
        /// are ORed into the bits above end. Example: SetBits(127, 0, 1, 3) clears bits 1-3 of
        /// 0111_1111, giving 0111_0001 = 113.
        /// </summary>
        public static uint SetBits(uint source, uint value, int start, int end)
        {
            uint clean = ClearBits(source, start, end);

            uint res = (uint)((value << start) | clean);//add value to place

            return res;
        }


        public void bittest()
        {

            byte data = 127;

            byte locA = GetBit(0, 1, data);
            byte locB = GetBit(1, 1, data);
            byte locC = GetBit(2, 3, data);
            byte locD = GetBit(3, 2, data);
            byte locE = GetBit(6, 1, data);
            byte locF = GetBit(7, 1, data);

            Console.WriteLine("bit 0=" + locA);
            Console.WriteLine("bit 1=" + locB);
            Console.WriteLine("bit 2-3=" + locC);
            Console.WriteLine("bit 3-5=" + locD);
            Console.WriteLine("bit 6=" + locE);
            Console.WriteLine("bit 7=" + locF);


            SetBits(data, 0, 1, 3);
            Console.WriteLine("test =" + data);
            

        }
    }
}
