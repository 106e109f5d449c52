using System;
using System.Collections.Generic;
using System.Threading;
using WeldaRex.ble112;
using Xunit;

namespace Tests.Transports
{
    public class Ble112Tests
    {
        [Fact]
        public void ConnectsFindsHandlesReadsAndMeasures()
        {
            var dev = new BLE112DevObj();
            dev.open(Stub.Tty("BLE112"));
            try
            {
                byte[] addr = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };
                byte conn = dev.connect(addr, 0);
                Assert.False(dev.isSupportAWCS());

                List<Bluegiga.BLE.Events.ATTClient.FindInformationFoundEventArgs> found = dev.find_information(conn);
                Assert.Contains(found, a => a.chrhandle == 0x0010 && a.uuid.Length == 16 && a.uuid[12] == 0x11);

                Assert.Equal(new byte[] { 0x03, 0x00 }, dev.read_by_type(conn, 0x2A00));
                Assert.Equal(-60, dev.CollectRole(conn));

                // A PA battery query written to the write handle comes back as a PI notification.
                var notified = new List<byte>();
                dev.tagObserver += (c, data) => { lock (notified) { notified.AddRange(data); Monitor.PulseAll(notified); } };
                dev.write_attr(conn, new byte[] { 0x50, 0x41, 0x06, 0x01, 0x01, 0x00, 0x31 });
                lock (notified) { if (notified.Count < 15) Monitor.Wait(notified, 3000); }
                Assert.Equal(new byte[] { 0x50, 0x49, 0x01 }, notified.GetRange(0, 3).ToArray());
                Assert.Equal(85, BitConverter.ToUInt16(notified.ToArray(), 13));
                dev.disconnect(conn);
            }
            finally
            {
                dev.close();
            }
        }
    }
}
