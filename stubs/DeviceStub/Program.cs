// Device stand-in: starts every serial protocol on its own pty, linked as tty<Name> in the folder
// DEVICE_STUB_DIR (default /tmp/devicestub), serves the USB HID devices on hid.sock there, and runs
// until killed. ttyHeadset is a headset on its serial port (or SPP port), ttyDongle a receiver on
// its UART, linked to that headset; the same receiver is on USB as a HID device, once with a Holtek
// and once with an MXIC USB bridge; a second receiver (046D:0ADF) is plugged in while the file
// plug-0ADF exists in that folder.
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
            var headset = new Headset("headset", new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 });
            SerialHost.Serve(Path.Combine(dir, "ttyBLE112"), new Ble112Dongle { Headset = headset.Answer });
            var dongle = new Dongle(headset);
            SerialHost.Serve(Path.Combine(dir, "ttyHeadset"), new PaSerial(() => headset));
            SerialHost.Serve(Path.Combine(dir, "ttyDongle"), new PaSerial(() => dongle));
            HidHost.Devices.Add(new HidDevice
            {
                Path = @"\\?\HID#VID_046D&PID_0ACB&MI_00#7&1a2b3c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                Vid = 0x046D, Pid = 0x0ACB, Chip = dongle,
            });
            HidHost.Devices.Add(new HidDevice
            {
                Path = @"\\?\HID#VID_046D&PID_0AE1&MI_00#7&4d5e6f&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                Vid = 0x046D, Pid = 0x0AE1, InLen = 64, OutLen = 64, Mxic = true, Product = "USB Receiver MX", Chip = dongle,
            });
            HidHost.Devices.Add(new HidDevice
            {
                Path = @"\\?\HID#VID_046D&PID_0ADF&MI_00#7&7a8b9c&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
                Vid = 0x046D, Pid = 0x0ADF, Chip = dongle, PluggedIf = Path.Combine(dir, "plug-0ADF"),
            });
            HidHost.Serve(Path.Combine(dir, "hid.sock"));
            SerialHost.Serve(Path.Combine(dir, "ttyBLE267"), new Ble267Dongle { Headset = headset.Answer });
            SerialHost.Serve(Path.Combine(dir, "ttyBOOT"), new BootChip());
            SerialHost.Serve(Path.Combine(dir, "ttyHC05"), new Hc05Module { Headset = headset.Answer });
            SerialHost.Serve(Path.Combine(dir, "ttyHC05Scan"), new Hc05Module { Headset = headset.Answer });
            Console.WriteLine("ready");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
