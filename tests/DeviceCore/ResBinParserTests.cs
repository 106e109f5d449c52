using System.Linq;
using WeldaRex;
using Xunit;

namespace Tests.DeviceCore
{
    public class ResBinParserTests
    {
        [Fact]
        public void ReplySplitAcrossReadsAfterNoiseWakesItsWaiter()
        {
            var p = new ResBinParser();
            p.setLog(LogBinMsg.getLog());
            ResReadInfo rri = p.addRRI_OTA_transmission(5);
            byte[] frame = { 0x50, 0x49, 0x01, 0xC0, 0, 0, 0, 0, 5, 0, 0x06, 0x85, 0x00, 0xAA, 0xBB };
            bool pulse = false;

            p.addBuf(new byte[] { 0x11, 0x22 }.Concat(frame.Take(7)).ToArray());
            Assert.Empty(p.readNextMsg(ref pulse));
            Assert.False(rri.IS_OK);

            p.addBuf(frame.Skip(7).ToArray());
            Assert.Single(p.readNextMsg(ref pulse));
            Assert.True(pulse);
            Assert.True(rri.isOTACmdOK(10));
            Assert.Equal(new byte[] { 0xAA, 0xBB }, rri.result.Skip(13));
        }

        [Fact]
        public void ConnectionCreateEventReportsItsResult()
        {
            bool was279 = MMI_Commands.IS_279;
            MMI_Commands.IS_279 = false;
            try
            {
                // Event code 5 at bytes 10-11, its result at byte 12.
                byte[] ev = new byte[13];
                ev[10] = 0x05;
                Assert.Equal(MMI_P2P_STATE.USER_PTP_CREATE_CONN_OK, WeldaRex.enum_struct.MMI_CALLBACK_STATE.toMMIState(ev));
                ev[12] = 1;
                Assert.Equal(MMI_P2P_STATE.USER_PTP_CREATE_CONN_FAIL, WeldaRex.enum_struct.MMI_CALLBACK_STATE.toMMIState(ev));
            }
            finally
            {
                MMI_Commands.IS_279 = was279;
            }
        }
    }
}
