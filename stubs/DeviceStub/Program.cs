// Device stand-in: starts every serial protocol on its own pty, linked as tty<Name> in the folder
// DEVICE_STUB_DIR (default /tmp/devicestub), and runs until killed.
using System;
using System.IO;
using System.Threading;

namespace DeviceStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dir = Environment.GetEnvironmentVariable("DEVICE_STUB_DIR") ?? "/tmp/devicestub";
            Directory.CreateDirectory(dir);
            SerialHost.Serve(Path.Combine(dir, "ttyCBC"), new CbcJig());
            SerialHost.Serve(Path.Combine(dir, "ttyUIC"), new UicBoard());
            SerialHost.Serve(Path.Combine(dir, "ttyBLE112"), new Ble112Dongle());
            Console.WriteLine("ready");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
