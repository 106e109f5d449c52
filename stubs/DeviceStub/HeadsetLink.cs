// Device stand-in: the headset as seen over a radio link (BLE112, BLE267 or HC-05): written chunks
// are gathered into PA frames for the headset, and what it answers comes back as one byte run.
using System;
using System.Collections.Generic;

namespace DeviceStub
{
    public static class HeadsetLink
    {
        public static Func<byte[], byte[]> To(Headset headset)
        {
            var pa = new PaSerial(() => headset);
            var answer = new List<byte>();
            pa.Send = b => answer.AddRange(b);
            return chunk =>
            {
                lock (pa)
                {
                    answer.Clear();
                    pa.Receive(chunk);
                    return answer.ToArray();
                }
            };
        }
    }
}
