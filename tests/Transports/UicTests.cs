using WeldaRex.device;
using Xunit;

namespace Tests.Transports
{
    public class UicTests
    {
        [Fact]
        public void FixtureBoardAnswersAliveVersionAndPins()
        {
            var uic = new UICCB();
            uic.openUIC(Stub.Tty("UIC"), 115200);
            try
            {
                Assert.True(uic.check_alive());
                Assert.Equal(0x01020304u, uic.get_version());
                Assert.True(uic.set_CBIT_pin(3, true));
            }
            finally
            {
                uic.close();
            }
        }
    }
}
