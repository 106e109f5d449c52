// Stand-in for "YST USB Image HID Downloader.exe", the program 002 runs to read and flash the USB
// chip of the AudioWise receiver. The chip is a device folder on the stand-in USB bus
// ($USB_DEVICES_DIR, see stubs/HeadsetDll): usbcust and usbfw hold its versions. The image file
// ("script") carries its customer version as the text before the first NUL at offset 0.
//   /script FILE /c /vd VID /pd PID   prints "AP Device Cust : <cust>" and "AP Device Firmware : <fw>"
//   /script FILE /f [/vd VID /pd PID] writes the image, prints "Write Image Success"; without ids
//                                     it writes the chip waiting in its bootloader (276D:F002),
//                                     which then comes back with the receiver's ids (file ids)
using System;
using System.IO;
using System.Text;

static class Downloader
{
    static string Arg(string[] args, string name)
    {
        int i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }

    static string Find(string vid, string pid)
    {
        string bus = Environment.GetEnvironmentVariable("USB_DEVICES_DIR") ?? "/tmp/usbbus";
        foreach (string d in Directory.GetDirectories(bus))
        {
            string v = Path.Combine(d, "idVendor"), p = Path.Combine(d, "idProduct");
            if (File.Exists(v) && File.Exists(p)
                && Convert.ToUInt32(File.ReadAllText(v).Trim(), 16) == Convert.ToUInt32(vid, 16)
                && Convert.ToUInt32(File.ReadAllText(p).Trim(), 16) == Convert.ToUInt32(pid, 16))
                return d;
        }
        return null;
    }

    static int Main(string[] args)
    {
        string script = Arg(args, "/script"), vid = Arg(args, "/vd"), pid = Arg(args, "/pd");
        string dev = vid != null ? Find(vid, pid) : Find("276D", "F002");
        Console.WriteLine("YST USB Image HID Downloader (stand-in)");
        if (dev == null || script == null || !File.Exists(script))
        {
            Console.WriteLine("Device or script not found");
            return 1;
        }
        if (Array.IndexOf(args, "/c") >= 0)
        {
            Console.WriteLine("AP Device Cust : " + File.ReadAllText(Path.Combine(dev, "usbcust")).Trim());
            Console.WriteLine("AP Device Firmware : " + File.ReadAllText(Path.Combine(dev, "usbfw")).Trim());
            return 0;
        }
        if (Array.IndexOf(args, "/f") >= 0)
        {
            byte[] image = File.ReadAllBytes(script);
            int end = Array.IndexOf(image, (byte)0);
            string text = Encoding.ASCII.GetString(image, 0, end < 0 ? Math.Min(image.Length, 32) : end);
            File.WriteAllText(Path.Combine(dev, "usbcust"), text.Substring(text.LastIndexOf(' ') + 1));
            if (vid == null)
            {
                string[] ids = File.ReadAllText(Path.Combine(dev, "ids")).Split(' ');
                File.WriteAllText(Path.Combine(dev, "idVendor"), ids[0]);
                File.WriteAllText(Path.Combine(dev, "idProduct"), ids[1]);
            }
            Console.WriteLine("Write Image Success");
            return 0;
        }
        return 1;
    }
}
