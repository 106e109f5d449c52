using System.Collections.Generic;
using WeldaRex.device;
using Xunit;

namespace Tests.Transports
{
    public class DetectSppTests
    {
        [Fact]
        public void FindsThePortTheHeadsetAnswersOn()
        {
            var detect = new DetectSPPComPort(new List<string> { Stub.Tty("Missing"), Stub.Tty("Headset") }, 115200);
            Assert.Equal(Stub.Tty("Headset"), detect.SPPComPort);
        }
    }
}
