// Device stand-in: serves each protocol on a pseudo-terminal whose slave is linked at a given path,
// so the library opens it as a serial port (with the ioctl shim preloaded for DTR/RTS).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DeviceStub
{
    public static class SerialHost
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int read(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern int write(int fd, byte[] buf, IntPtr n);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] t);
        [DllImport("libc")] static extern int tcsetattr(int fd, int act, byte[] t);
        [DllImport("libc")] static extern void cfmakeraw(byte[] t);
        [DllImport("libc")] static extern int open(string path, int flags);

        /// <summary>
        /// Opens a pty, links its slave at link and serves protocol on it on a background thread.
        /// </summary>
        public static void Serve(string link, SerialProtocol protocol)
        {
            int master = posix_openpt(2 | 0x100);          // O_RDWR | O_NOCTTY
            grantpt(master);
            unlockpt(master);
            string slave = Marshal.PtrToStringAnsi(ptsname(master));
            var t = new byte[256];
            int keep = open(slave, 2 | 0x100);             // holds the slave open between clients
            tcgetattr(keep, t);
            cfmakeraw(t);
            tcsetattr(keep, 0, t);
            if (File.Exists(link) || Directory.Exists(link)) File.Delete(link);
            File.Delete(link);
            Mono.Unix.UnixFileSystemInfo.GetFileSystemEntry(slave).CreateSymbolicLink(link);
            protocol.Slave = slave;
            protocol.Send = b => { lock (protocol) write(master, b, (IntPtr)b.Length); };
            new Thread(() =>
            {
                var buf = new byte[4096];
                while (true)
                {
                    int n = read(master, buf, (IntPtr)buf.Length);
                    if (n <= 0) { Thread.Sleep(20); continue; }
                    var data = new byte[n];
                    Array.Copy(buf, data, n);
                    try { protocol.Receive(data); }
                    catch (Exception ex) { Console.Error.WriteLine(link + ": " + ex.Message); }
                }
            }) { IsBackground = true }.Start();
        }
    }
}
