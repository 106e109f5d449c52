using System;
using System.Collections.Generic;
using System.Linq;
using WeldaRex;
using WeldaRex.hc05;
using Xunit;

namespace Tests.Transports
{
    public class Hc05Tests
    {
        [Fact]
        public void ModuleScansNamesLinksAndCarriesPaFrames()
        {
            DeviceObj.Hc05Manager.resetList();
            var dev = new DeviceObj();
            Assert.True(dev.openHC05(Stub.Tty("HC05"), 9600));
            try
            {
                List<HC05ScanResult> found = dev.sendAT_INQ();
                HC05ScanResult a = found.Single(r => r.RSSI == -40);
                Assert.Equal("Stub Headset A", dev.getHC05RemoteName(a));

                dev.sendAT_Connect(a.BD_ADDR);
                Assert.False(dev.IsHC05_AT_mode);
                Assert.Equal(85, dev.send_OTA_CMD_GET_BATTERY());
                dev.sendAT_DisConnect(true);
                Assert.True(dev.IsHC05_AT_mode);
            }
            finally
            {
                dev.close();
            }
        }
    }
}
