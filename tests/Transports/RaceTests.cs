using System.Collections.Generic;
using System.Threading;
using WeldaRex.test;
using Xunit;

namespace Tests.Transports
{
    public class RaceTests
    {
        [Fact]
        public void ResponsesWakeTheWaiterAndNotificationsRaiseTheEvent()
        {
            var dev = new DevGardavex();
            var notified = new List<DevGardavex.Payload>();
            dev.OnDataEvent += (s, pl) => notified.Add(pl);
            dev._wait_race_id = DevGardavex.RACE_BLE_GET_DEVICE_LIST;

            // Garbage, then a response split over two reads, then a notification.
            dev.processing(new byte[] { 0x00, 0x05, 0x11, 0x05, 0x5B, 0x05, 0x00, 0x62 });
            Assert.Null(dev._payload);
            dev.processing(new byte[] { 0x30, 0x01, 0x02, 0x03, 0x05, 0x5D, 0x03, 0x00, 0x60, 0x30, 0x07 });

            Assert.Equal(DevGardavex.RACE_BLE_GET_DEVICE_LIST, dev._payload.race_id);
            Assert.Equal(new byte[] { 0x01, 0x02, 0x03 }, dev._payload.data);
            Assert.Single(notified);
            Assert.Equal(DevGardavex.RACE_BLE_SCAN, notified[0].race_id);
            Assert.Equal(new byte[] { 0x07 }, notified[0].data);
        }
    }
}
