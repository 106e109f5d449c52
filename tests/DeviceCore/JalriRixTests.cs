using Tests.Transports;
using Xunit;

namespace Tests.DeviceCore
{
    public class JalriRixTests
    {
        [Fact]
        public void HearingAidSettingsAndDspCommandsReachTheHeadset()
        {
            var ha = new JalriRix.JalriRix();
            ha.GetDevice().open(Stub.Tty("Headset"), 115200);
            try
            {
                ha.AW_CMD_SET_MODE_INDEX(3);
                Assert.Equal(3, ha.AW_CMD_GET_MODE_INDEX());
                Assert.True(ha.AW_CMD_DSP_SWITCH_MIC1());
                Assert.True(ha.AW_CMD_DSP_WRITE_HA_USER_EQ(new byte[200]));
                Assert.Equal(0x02671222u, ha.getChipID());
            }
            finally
            {
                ha.GetDevice().close();
            }
        }
    }
}
