using System;
using System.Linq;
using WeldaRex.enum_struct.ha;
using WeldaRex.enum_struct.ha.HA_FDSG;
using Xunit;

namespace Tests.Tuning
{
    public class HaTableTests
    {
        [Fact]
        public void DspParameterTableBytesRoundTrip()
        {
            // Version 13 (V1 and, from 7 on, V3 fields), then the V1 block and the V3 block.
            byte[] data = new byte[3 + 48 + 264];
            data[0] = 0x0d;
            data[9] = 0xFD;         // Speaker Current, signed
            data[46] = 5;           // NRBG Level
            var table = new HA_DSPParameter_Table(data);
            Assert.Equal(13, table.version);
            Assert.Equal(-3, table.GetValueUI("Speaker Current"));
            Assert.Equal(5, table.GetValueUI("NRBG Level"));

            table.SetValueUI("NRBG Level", 9);
            byte[] bytes = table.GetCommandDSPParameter();
            Assert.Equal(data.Length, bytes.Length);
            Assert.Equal(9, bytes[46]);
            Assert.Equal(9, new HA_DSPParameter_Table(bytes).GetValueUI("NRBG Level"));
        }

        [Fact]
        public void WdrcTableBytesRoundTripAndU24Words()
        {
            var rnd = new Random(6);
            byte[] data = new byte[16 * 198];
            rnd.NextBytes(data);
            var table = new HA_DSPParameter_WDRCTable(data, 16, 198);
            Assert.Equal(data, table.toImageData().ToArray());

            byte[] level4 = table.GetCommandWDRCTtable(3);
            Assert.Equal(data.Skip(3 * 198).Take(198).ToArray(), level4);
            // What JalriRix sends for a table: three bytes a word, low byte first.
            uint[] words = HA_DSPID.ByteArrayToCommandU24List(level4.ToList());
            Assert.Equal(66, words.Length);
            Assert.Equal((uint)(level4[0] | level4[1] << 8 | level4[2] << 16), words[0]);
        }

        [Fact]
        public void WdrcTableSizeCountsTheBytesHeld()
        {
            var table = new HA_DSPParameter_WDRCTable(new byte[16 * 198], 16, 198);
            Assert.Equal(16 * 198, table.toImageData().Count);
            Assert.Equal(16 * 198, table.GetTableSize());
        }

        [Fact]
        public void MeqTableLevelsRoundTrip()
        {
            byte[] data = Enumerable.Range(0, 8 * 27).Select(i => (byte)(i * 7)).ToArray();
            var table = new HA_DSPParameter_MEQTable(data, 8, 27);
            Assert.Equal(data, table.toImageData().ToArray());
            Assert.Equal(8 * 27, new HA_DSPParameter_MEQTable().GetTableSize());
        }

        [Fact]
        public void ApParametersRoundTripWithUserEqAndModes()
        {
            var ap = new HA_APParameter();
            byte[] defaults = ap.toBinaryData();
            Assert.Equal(100, defaults.Length);
            Assert.Equal(new byte[] { 0x9F, 0, 0 }, ap.GetCommandModetable(1));

            foreach (var band in ap.MCU_Param_User_EQ._EQ_L._vs)
            {
                band.SetValueUI(-2);
            }
            var back = new HA_APParameter(ap.toBinaryData());
            Assert.All(back.MCU_Param_User_EQ._EQ_L._vs, b => Assert.Equal(-2, b.GetValueUI()));
            Assert.Equal(ap.toBinaryData(), back.toBinaryData());
            Assert.Equal(0x30, back.GetCommandModetable(0)[0]);
        }

        [Fact]
        public void FdsgParametersParseFromBytes()
        {
            byte[] data = { 1, 2, 3, 0x52, 0, 0, 0, 0x05, 0x03, 0x01, 7, 8, 2, 0, 0, 0, 0, 0, 0 };
            var p = new FDSG_DSPParameter(data);
            Assert.Equal(new byte[] { 1, 2, 3 }, p.fDSG_version);
            Assert.Equal(2, p.fDSG_Cust_Setting.Mode_Count);
            Assert.Equal(5, p.fDSG_Cust_Setting.User_Mode_Index);
            Assert.Equal(1, p.fDSG_Default_Setting.FDSG_Switch);
            Assert.Equal(2, p.fDSG_Default_Setting.Switch_Storage_Behavior);
        }
    }
}
