// Device stand-in: the USB HID side. Serves the requests of the native hid/setupapi/Kernel32
// stand-ins (stubs/HidDll) on the unix socket <DEVICE_STUB_DIR>/hid.sock: the device list, each
// device's attributes, caps and strings, and its reports. A receiver with the Holtek bridge
// (AWTXh: 65-byte reports) carries the 'P''A' frames in command 0x80 reports and answers each
// command report with an 'O' status report; the frames its chip sends back arrive as input
// reports [0x00][length][bytes]. One with the MXIC bridge (AWTXm: 64-byte reports) takes command
// reports [0x01][command][arguments]: data (0x80: length, bytes) is acknowledged by an 'O' status
// report, every other command by an input report [0x01][command][length][bytes]; it keeps its mode
// (APP or DFU) and its MTP memory, so a USB chip image written to it reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStub
{
    public class HidDevice
    {
        public string Path;
        public ushort Vid, Pid, Version = 0x0100;
        public ushort UsagePage = 0xFF00, Usage = 1;
        public ushort InLen = 65, OutLen = 65, FeatureLen = 0;
        public string Serial = "SN0001", Manufacturer = "Stand-in", Product = "USB Receiver";
        public string Firmware = "1.0.25";
        public Headset Chip;
        /// <summary>When set, the device is listed only while this file exists (plugged in).</summary>
        public string PluggedIf;
        public bool Mxic;
        public bool MxicApp = true;
        public readonly byte[] Mtp = new byte[0x6000];

        readonly List<byte> _rx = new List<byte>();
        byte[] _status;
        Action<byte[]> _report = r => { };

        public void Attach(Action<byte[]> report)
        {
            _report = report;
            _rx.Clear();
        }

        /// <summary>An output report from the host (WriteFile).</summary>
        public void Output(byte[] r)
        {
            lock (this) OutputLocked(r);
        }

        void OutputLocked(byte[] r)
        {
            if (Mxic)
            {
                MxicOutput(r);
                return;
            }
            byte id = r[0], cmd = r[1];
            int len = r[2];
            var reply = new byte[InLen];
            reply[0] = id;
            reply[1] = (byte)'O';
            if (cmd == 0x84)
            {
                byte[] v = Encoding.ASCII.GetBytes(Firmware);
                Array.Copy(v, 0, reply, 2, v.Length);
            }
            _status = reply;
            if (cmd == 0x80)
            {
                var data = new byte[len];
                Array.Copy(r, 5, data, 0, len);
                _rx.AddRange(data);
                byte[] f;
                while ((f = PaSerial.Next(_rx)) != null)
                {
                    lock (Chip) Chip.Handle(f, Input);
                }
            }
        }

        void MxicOutput(byte[] r)
        {
            if (r[0] != 0x01) return;
            byte cmd = r[1];
            byte[] data = new byte[0];
            if (cmd == 0x80)
            {
                var st = new byte[64];
                st[0] = (byte)'O';
                _status = st;
                _rx.AddRange(r.Skip(3).Take(r[2]));
                byte[] f;
                while ((f = PaSerial.Next(_rx)) != null)
                {
                    lock (Chip) Chip.Handle(f, Input);
                }
                return;
            }
            ushort addr = BitConverter.ToUInt16(r, 3);
            switch (cmd)
            {
                case 0x01: data = new byte[] { 1, 0, 7 }; break;
                case 0x40: data = new byte[] { (byte)(MxicApp ? 1 : 0) }; break;
                case 0x41: MxicApp = r[3] == 1; break;
                case 0x42: MxicApp = r[3] == 0; break;
                case 0xC1: Array.Copy(r, 5, Mtp, addr, r[2] - 2); break;
                case 0xC2: data = Mtp.Skip(addr).Take(r[5]).ToArray(); break;
            }
            var rep = new byte[InLen];
            rep[0] = 0x01;
            rep[1] = cmd;
            rep[2] = (byte)data.Length;
            data.CopyTo(rep, 3);
            _report(rep);
        }

        /// <summary>Sends a frame of the chip to the host as input reports.</summary>
        void Input(byte[] frame)
        {
            if (Mxic)
            {
                for (int i = 0; i < frame.Length; i += InLen - 3)
                {
                    var m = new byte[InLen];
                    int k = Math.Min(InLen - 3, frame.Length - i);
                    m[0] = 0x01;
                    m[1] = 0x80;
                    m[2] = (byte)k;
                    Array.Copy(frame, i, m, 3, k);
                    _report(m);
                }
                return;
            }
            for (int i = 0; i < frame.Length; i += InLen - 2)
            {
                var rep = new byte[InLen];
                int n = Math.Min(InLen - 2, frame.Length - i);
                rep[1] = (byte)n;
                Array.Copy(frame, i, rep, 2, n);
                _report(rep);
            }
        }

        /// <summary>The status report of the last command (HidD_GetInputReport).</summary>
        public byte[] Status(byte[] request)
        {
            lock (this)
            {
                if (_status == null) return request;
                byte[] s = _status;
                return s;
            }
        }
    }

    public static class HidHost
    {
        public static readonly List<HidDevice> Devices = new List<HidDevice>();

        public static void Serve(string socketPath)
        {
            if (File.Exists(socketPath)) File.Delete(socketPath);
            var server = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            server.Bind(new Mono.Unix.UnixEndPoint(socketPath));
            server.Listen(64);
            new Thread(() =>
            {
                while (true)
                {
                    Socket c = server.Accept();
                    new Thread(() => Client(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Client(Socket c)
        {
            try
            {
                var s = new NetworkStream(c, true);
                int op = s.ReadByte();
                var path = new List<byte>();
                int b;
                while ((b = s.ReadByte()) > 0) path.Add((byte)b);
                byte[] data = Read(s, ReadU16(s));
                HidDevice dev = Devices.Find(d => d.Path == Encoding.ASCII.GetString(path.ToArray()));
                switch ((char)op)
                {
                    case 'L':
                        var sb = new StringBuilder();
                        foreach (HidDevice d in Devices.Where(x => x.PluggedIf == null || File.Exists(x.PluggedIf))) sb.Append(d.Path).Append('\n');
                        Reply(s, true, Encoding.ASCII.GetBytes(sb.ToString()));
                        break;
                    case 'A':
                        if (dev == null) { Reply(s, false, new byte[0]); break; }
                        var ms = new MemoryStream();
                        var w = new BinaryWriter(ms);
                        w.Write(12); w.Write(dev.Vid); w.Write(dev.Pid); w.Write(dev.Version); w.Write((ushort)0);
                        w.Write(dev.Usage); w.Write(dev.UsagePage); w.Write(dev.InLen); w.Write(dev.OutLen); w.Write(dev.FeatureLen);
                        Reply(s, true, ms.ToArray());
                        break;
                    case 'T':
                        if (dev == null) { Reply(s, false, new byte[0]); break; }
                        string t = data[0] == 0 ? dev.Serial : data[0] == 1 ? dev.Manufacturer : dev.Product;
                        Reply(s, true, Encoding.ASCII.GetBytes(t));
                        break;
                    case 'I':
                        Reply(s, dev != null, dev == null ? new byte[0] : dev.Status(data));
                        break;
                    case 'W':
                        if (dev != null) dev.Output(data);
                        Reply(s, dev != null, new byte[0]);
                        break;
                    case 'O':
                        if (dev == null) { Reply(s, false, new byte[0]); break; }
                        Stream(s, dev);
                        break;
                    default:
                        Reply(s, false, new byte[0]);
                        break;
                }
                s.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("hid: " + ex.Message);
            }
        }

        /// <summary>
        /// Attaches the connection before it answers: the host writes its first report as soon as
        /// CreateFile returns, and the answer to it must not go to the stream of an earlier handle.
        /// </summary>
        static void Stream(NetworkStream s, HidDevice dev)
        {
            lock (s)
            {
                dev.Attach(r =>
                {
                    lock (s)
                    {
                        s.Write(BitConverter.GetBytes((ushort)r.Length), 0, 2);
                        s.Write(r, 0, r.Length);
                    }
                });
                Reply(s, true, new byte[0]);
            }
            // The host only reads this connection; it ends when the host closes the handle.
            s.ReadByte();
        }

        static int ReadU16(Stream s)
        {
            byte[] b = Read(s, 2);
            return b == null ? 0 : BitConverter.ToUInt16(b, 0);
        }

        static byte[] Read(Stream s, int n)
        {
            var b = new byte[n];
            int done = 0;
            while (done < n)
            {
                int r = s.Read(b, done, n - done);
                if (r <= 0) return null;
                done += r;
            }
            return b;
        }

        static void Reply(Stream s, bool ok, byte[] data)
        {
            s.WriteByte((byte)(ok ? 1 : 0));
            s.Write(BitConverter.GetBytes((ushort)data.Length), 0, 2);
            s.Write(data, 0, data.Length);
        }
    }
}
