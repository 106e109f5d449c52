using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex.enum_struct.ha;
using Tests.Transports;
using WeldaRex;
using Xunit;

namespace Tests.Tuning
{
    public class HaImageTests
    {
        [Fact]
        public void HaImageWritesAndReadsItsTables()
        {
            var img = new HA_Image();
            // A Version 13 DSP table (V1 and V3 fields): a default-built one has no V1 fields while
            // the release list is empty (README).
            byte[] dsp = new byte[3 + 48 + 264];
            dsp[0] = 13;
            img.DSPParameter = new HA_DSPParameter_Table(dsp);
            img.APParameter.MCU_Param_User_EQ._EQ_R._vs[3].SetValueUI(5);
            byte[] level = Enumerable.Range(0, 198).Select(i => (byte)(i + 1)).ToArray();
            img.DSPParameter_WDRCTable.UpdateElementValue("DSP Param WDRC Level 3", "HA_Element_Group_WDRCT", level);

            // Read back the way JalriRix reads it: a fixed-size read of the flash region.
            List<byte> bytes = img.toImageData();
            bytes.AddRange(Enumerable.Repeat((byte)0xFF, 20000 - bytes.Count));
            var back = new HA_Image(bytes.ToArray());
            Assert.Equal(level, back.DSPParameter_WDRCTable.GetCommandWDRCTtable(2));
            Assert.Equal(5, back.APParameter.MCU_Param_User_EQ._EQ_R._vs[3].GetValueUI());
            Assert.Equal(img.toImageData(), back.toImageData());
            Assert.Throws<Exception>(() => new HA_Image(new byte[64]));
        }
    

        [Fact]
        public void JalriRixReadsTablesFromTheImageOnTheHeadset()
        {
            var img = new HA_Image();
            byte[] level = Enumerable.Range(0, 198).Select(i => (byte)(255 - i)).ToArray();
            img.DSPParameter_WDRCTable.UpdateElementValue("DSP Param WDRC Level 5", "HA_Element_Group_WDRCT", level);

            var ha = new JalriRix.JalriRix();
            ha.GetDevice().open(Stub.Tty("Headset"), 115200);
            try
            {
                ha.GetDevice().writeFlashOTA2(img.toImageData());
                Assert.Equal(level, ha.AW_CMD_GET_DSP_WDRCT_TABLE(4));
                Assert.Equal(new byte[] { 0x9F, 0, 0 }, ha.AW_CMD_GET_APP_MODE_EQ_TABLE(1));
                // A table goes to the device as 24-bit words.
                Assert.True(ha.AW_CMD_DSP_WRITE_HA_WDRC_TABLE(level));
            }
            finally
            {
                ha.GetDevice().close();
            }
        }
    }
}
