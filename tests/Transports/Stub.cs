using System;
using System.IO;

namespace Tests.Transports
{
    /// <summary>
    /// Where the device stand-in links its serial ports (started by .ci/start-devicestub.sh).
    /// </summary>
    internal static class Stub
    {
        public static string Tty(string name)
        {
            string dir = Environment.GetEnvironmentVariable("DEVICE_STUB_DIR") ?? "/tmp/devicestub";
            return Path.Combine(dir, "tty" + name);
        }
    }
}
