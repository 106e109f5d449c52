using System;
using WeldaRex;
using Xunit;

namespace Tests
{
    public class ResReadInfoTests
    {
        private static ResReadInfo Answered(byte status)
        {
            var info = new ResReadInfo();
            info.result = new byte[] { (byte)'P', (byte)'I', 0x06, 0, 0, 0, 0, 0, 1, 0, 0, 0, status };
            info.IS_OK = true;
            return info;
        }

        [Fact]
        public void OtaReplyStatusDecidesSuccess()
        {
            Assert.True(Answered(0x00).isOTACmdOK());
            Assert.True(Answered(0x01).isOTACmdOK());
            Assert.False(Answered(0x05).isOTACmdOK());
            Assert.Throws<Exception>(() => Answered(0x05).isOTACmdOK(100, true));
            Assert.False(new ResReadInfo().isOTACmdOK(10));
        }
    }
}
