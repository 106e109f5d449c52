// Device stand-in: a headset (or a dongle's own chip) that answers the 'P''A' command frames with
// 'P''I' replies. It keeps a flash (with its file system table at offset 4), registers, MP data,
// the OTA load region and the GRS role; images loaded through OTA land in their table slot, and
// versions are read back out of the image headers in flash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceStub
{
    public class Headset
    {
        public const uint ChipIdRegister = 0x4001E688;

        public uint ChipId = 0x02671222;
        public readonly byte[] Flash = Enumerable.Repeat((byte)0xFF, 1024 * 1024).ToArray();
        public readonly Dictionary<uint, uint> Registers = new Dictionary<uint, uint>();
        public readonly Dictionary<byte, byte[]> MpData = new Dictionary<byte, byte[]>();
        public byte GrsRole = 2;            // GRS_L
        public ushort Battery = 85;
        public byte LedMode = 0xFF;
        public readonly byte[] IoLevels = new byte[5];
        public readonly List<string> MmiCommands = new List<string>();
        public readonly Dictionary<byte, byte[]> HaValues = new Dictionary<byte, byte[]>();

        /// <summary>Section signature (2 ASCII bytes) of the image each table slot holds, in slot order.</summary>
        static readonly string[] SlotSigns = { "MC", "DC", "AD", "D2", "MP", "CT", "DP", "D3", "C0", "C1", "C2", "C3", "AC", "AP", "", "" };
        static readonly uint[][] Slots = {
            new uint[] { 0x010000, 0x40000 }, new uint[] { 0x050000, 0x20000 }, new uint[] { 0x070000, 0x40000 },
            new uint[] { 0x0B0000, 0x10000 }, new uint[] { 0x0C0000, 0x1000 }, new uint[] { 0x0C1000, 0x4000 },
            new uint[] { 0x0C5000, 0x4000 }, null, new uint[] { 0x0C9000, 0x2000 }, null, new uint[] { 0x0CB000, 0x5000 },
            null, null, null, new uint[] { 0x0D0000, 0x1000 }, new uint[] { 0x0E0000, 0x20000 } };

        // storage (register or flash) transfer in progress
        bool _stWrite;
        byte _stType;
        uint _stAddr;
        uint _stLeft;

        // OTA load region
        readonly List<byte> _load = new List<byte>();
        byte _loadType;

        public Headset(string name, byte[] bdAddr)
        {
            Name = name;
            Registers[ChipIdRegister] = ChipId;
            MpData[1] = bdAddr;
            var fst = new List<byte>(Encoding.ASCII.GetBytes("WIXP"));
            fst.AddRange(BitConverter.GetBytes((ushort)1));
            fst.AddRange(new byte[] { 0xFF, 0xFF });
            foreach (uint[] s in Slots)
            {
                fst.AddRange(BitConverter.GetBytes(s == null ? 0xFFFFFFFF : s[0]));
                fst.AddRange(BitConverter.GetBytes(s == null ? 0xFFFFFFFF : s[1]));
            }
            fst.AddRange(BitConverter.GetBytes(Crc.Crc16(fst.ToArray())));
            fst.AddRange(new byte[] { 0xFF, 0xFF });
            new byte[] { 0xFF, 0xFF, 0xFF, 0x00 }.CopyTo(Flash, 0);
            fst.ToArray().CopyTo(Flash, 4);
        }

        public string Name;

        /// <summary>
        /// Answers one command frame; the replies go out through send.
        /// </summary>
        public virtual void Handle(byte[] f, Action<byte[]> send)
        {
            byte type = f[2];
            switch (type)
            {
                case 0x06: Ota(f, send); break;
                case 0x07: Mmi(f, send); break;
                case 0x03: Debug(f, send); break;
                case 0x04: Dsp(f, send); break;
                case 0x02: send(Pi(0x01, Cat(new byte[] { 0x02, 0x00 }, Encoding.ASCII.GetBytes("OK " + Encoding.ASCII.GetString(f, 5, f.Length - 5) + "\r\n")))); break;
                case 0x08: send(Pi(0x08, f.Skip(5).ToArray())); break;
                case 0x0A: send(Pi(0x01, 0x0A, 0x00, 0x00)); break;
                case 0x0B: Ha(f, send); break;
                case 0x11: send(Pi(0x01, 0x11, 0x00, 0x12)); break;
                default: send(Pi(0x01, type, 0x00, 0xFF)); break;
            }
        }

        readonly List<byte> _link = new List<byte>();

        /// <summary>
        /// The replies to the frames in bytes that came over a BLE link (PA writes), as the link
        /// sends them back (PI notifications).
        /// </summary>
        public byte[] Answer(byte[] bytes)
        {
            var replies = new List<byte>();
            lock (this)
            {
                _link.AddRange(bytes);
                byte[] f;
                while ((f = PaSerial.Next(_link)) != null) Handle(f, r => replies.AddRange(r));
            }
            return replies.ToArray();
        }

        static byte _sn;

        /// <summary>
        /// A 'P''I' frame: event type, single-frame flags with a sequence number, 4 spare bytes, the
        /// length of the body, then the body (task, level, status, data).
        /// </summary>
        public static byte[] Pi(byte eventType, params byte[] body)
        {
            var l = new List<byte> { 0x50, 0x49, eventType, (byte)(0xC0 | (_sn++ & 0x3F)), 0, 0, 0, 0 };
            l.AddRange(BitConverter.GetBytes((ushort)body.Length));
            l.AddRange(body);
            return l.ToArray();
        }

        static byte[] Cat(params byte[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        void Ota(byte[] f, Action<byte[]> send)
        {
            byte op = f[6];
            byte[] a = f.Skip(7).ToArray();
            byte status = 0;
            byte[] data = new byte[0];
            switch (op)
            {
                case 0x22:
                case 0x23:
                    _stWrite = op == 0x22; _stType = a[0]; _stAddr = BitConverter.ToUInt32(a, 1); _stLeft = BitConverter.ToUInt32(a, 5);
                    data = a;
                    break;
                case 0x24:
                    if (a.Length > 0) StorageWrite(a); else data = StorageRead();
                    break;
                case 0x25: data = Ioctl(BitConverter.ToUInt32(a, 0), BitConverter.ToUInt32(a, 4), BitConverter.ToUInt32(a, 8)); break;
                case 0x30: break;
                case 0x31: data = BitConverter.GetBytes(Battery); break;
                case 0x32: data = new byte[] { 0xD8, 0xD6, 0xE2, 0xE1 }; break;
                case 0x33: data = new byte[] { GrsRole }; break;
                case 0x34:
                    data = Version(a[0], a.Skip(1).ToArray());
                    if (data == null) { status = 0xFF; data = new byte[0]; }
                    break;
                case 0x35: _load.Clear(); break;
                case 0x36: _loadType = a[0]; _load.Clear(); break;
                case 0x37: _load.AddRange(a); break;
                case 0x38: data = BitConverter.GetBytes(Crc.Crc16(_load.Take((int)BitConverter.ToUInt32(a, 0)).ToArray())); break;
                case 0x3D: data = BitConverter.GetBytes(Crc.Crc32Mpeg2(_load.Take((int)BitConverter.ToUInt32(a, 0)).ToArray())); break;
                case 0x39: status = Update() ? (byte)0 : (byte)0xFE; break;
                case 0x3A: GrsRole = (byte)(GrsRole == 2 ? 3 : 2); break;
                case 0x3B: data = Flash.Skip(4).Take(0x8C).ToArray(); break;
                case 0x3C:
                    data = Flash.Skip(12 + a[0] * 8).Take(8).ToArray();
                    break;
                case 0x40: data = new byte[] { 0x00, 0x00, 0x00, 0x00 }; break;
                case 0x43:
                    if (MpData.ContainsKey(a[0])) data = MpData[a[0]]; else status = 0xFE;
                    break;
                case 0x44: MpData[a[0]] = a.Skip(1).ToArray(); break;
                case 0x45: data = new byte[4]; break;
                case 0x46: status = 0xFE; break;
                case 0x62: LedMode = a[0]; break;
                case 0x63: data = IoLevels; break;
                case 0x66: if (a[0] < IoLevels.Length) IoLevels[a[0]] = a[1]; break;
                case 0x61: case 0x64: case 0x65: break;
                case 0xFE: data = a; break;
                default: status = 0xFF; break;
            }
            send(Pi(0x01, Cat(new byte[] { 0x06, (byte)(f[3] | 0x80), status }, data)));
        }

        void StorageWrite(byte[] d)
        {
            if (_stType == 0)
            {
                for (int i = 0; i + 4 <= d.Length; i += 4) Registers[_stAddr + (uint)i] = BitConverter.ToUInt32(d, i);
            }
            else
            {
                Array.Copy(d, 0, Flash, _stAddr, d.Length);
            }
            _stAddr += (uint)d.Length;
        }

        byte[] StorageRead()
        {
            int n = (int)Math.Min(_stLeft, 240u);
            var d = new byte[n];
            if (_stType == 0)
            {
                for (int i = 0; i < n; i += 4)
                {
                    uint v;
                    Registers.TryGetValue(_stAddr + (uint)i, out v);
                    Array.Copy(BitConverter.GetBytes(v), 0, d, i, Math.Min(4, n - i));
                }
            }
            else
            {
                Array.Copy(Flash, _stAddr, d, 0, n);
            }
            _stAddr += (uint)n;
            _stLeft -= (uint)n;
            return d;
        }

        byte[] Ioctl(uint code, uint p1, uint p2)
        {
            switch (code)
            {
                case 0xFACC: return BitConverter.GetBytes(Crc.Crc16(Flash.Skip((int)p1).Take((int)p2).ToArray()));
                case 0xFACF: return BitConverter.GetBytes(Crc.Crc32Mpeg2(Flash.Skip((int)p1).Take((int)p2).ToArray()));
                case 0xFAD0: return Cat(BitConverter.GetBytes((ushort)p1), BitConverter.GetBytes((ushort)p1));
                case 0x00FA:
                    if (p1 == 1) for (uint i = 0; i < 0x1000; i++) Flash[p2 + i] = 0xFF;
                    return BitConverter.GetBytes(1u);
            }
            return new byte[0];
        }

        /// <summary>
        /// Commits the load region: a file system table (type 1) at offset 4, an image into the
        /// table slot its header's section signature names.
        /// </summary>
        bool Update()
        {
            byte[] img = _load.ToArray();
            if (_loadType == 1)
            {
                img.CopyTo(Flash, 4);
                return true;
            }
            string sign = SignOf(img, 0);
            int slot = Array.IndexOf(SlotSigns, sign);
            if (sign == null || slot < 0 || SlotOffset(slot) == 0xFFFFFFFF) return false;
            uint off = SlotOffset(slot), size = SlotSize(slot);
            if (img.Length > size) return false;
            for (uint i = 0; i < size; i++) Flash[off + i] = 0xFF;
            img.CopyTo(Flash, off);
            Console.WriteLine(Name + ": image " + sign + " (" + img.Length + " bytes) at 0x" + off.ToString("X"));
            return true;
        }

        uint SlotOffset(int slot) { return BitConverter.ToUInt32(Flash, 12 + slot * 8); }
        uint SlotSize(int slot) { return BitConverter.ToUInt32(Flash, 16 + slot * 8); }

        // Code header (48 bytes): section signature at 24, six version bytes at 26, optional-data
        // length at 36, body length at 40. Data header (16 bytes): signature at 8, version at 10.
        static bool IsCode(byte[] b, int p) { string s = Encoding.ASCII.GetString(b, p, 4); return s == "PXAT" || s == "AWDC"; }
        static bool IsData(byte[] b, int p) { return Encoding.ASCII.GetString(b, p, 4) == "PXDC"; }

        static string SignOf(byte[] b, int p)
        {
            if (b.Length < p + 16) return null;
            if (IsCode(b, p)) return Encoding.ASCII.GetString(b, p + 24, 2);
            if (IsData(b, p)) return Encoding.ASCII.GetString(b, p + 8, 2);
            return null;
        }

        /// <summary>
        /// The customer-defined version (type 1: optional-data item 7, 4 bytes) or the image version
        /// (type 0) of the image with this section signature; null when flash holds none.
        /// </summary>
        byte[] Version(byte type, byte[] sign)
        {
            string s = Encoding.ASCII.GetString(sign);
            int slot = Array.IndexOf(SlotSigns, s);
            if (slot < 0 || SlotOffset(slot) == 0xFFFFFFFF) return null;
            int p = (int)SlotOffset(slot), end = p + (int)SlotSize(slot);
            byte[] found = null;
            while (p + 48 <= end && (IsCode(Flash, p) || IsData(Flash, p)))
            {
                if (IsData(Flash, p))
                {
                    return type == 0 && SignOf(Flash, p) == s ? Flash.Skip(p + 10).Take(2).ToArray() : null;
                }
                int optLen = (int)BitConverter.ToUInt32(Flash, p + 36);
                int bodyLen = (int)BitConverter.ToUInt32(Flash, p + 40);
                if (SignOf(Flash, p) == s)
                {
                    if (type == 0)
                    {
                        found = Flash.Skip(p + 26).Take(6).ToArray();
                    }
                    else
                    {
                        found = null;
                        for (int q = p + 48; q + 2 <= p + 48 + optLen && Flash[q] != 0;)
                        {
                            int len = Flash[q + 1];
                            if (Flash[q] == 7 && len == 4) found = Flash.Skip(q + 2).Take(4).ToArray();
                            q += 2 + len;
                        }
                    }
                }
                p += 48 + optLen + bodyLen;
                p = (p + 15) / 16 * 16;
            }
            return found;
        }

        void Mmi(byte[] f, Action<byte[]> send)
        {
            byte cmd = f[7];
            MmiCommands.Add(cmd.ToString("X2"));
            send(Pi(0x01, 0x07, 0x00, 0x00, 0x00, 0x00));
            if (cmd == 0x40) send(Pi(0x07, Cat(new byte[] { 0x80, 0x00, 0x00, 0x00 }, MpData[1])));
            else if (cmd == 0x42) send(Pi(0x07, 0x80, 0x00, 0x00, 0x00, 0x07, 0x05));
            else if (cmd == 0x41 || cmd == 0x71) send(Pi(0x07, 0x80, 0x00, 0x00, 0x00, 0x00, 0x00));
        }

        /// <summary>
        /// Hearing-aid feature commands: a set (bit 7 of the group byte) keeps the payload under
        /// the command id, a get answers with what was kept.
        /// </summary>
        void Ha(byte[] f, Action<byte[]> send)
        {
            byte seq = f[5], cmd = f[6];
            if ((seq & 0x80) != 0) HaValues[cmd] = f.Skip(8).Take(f[7]).ToArray();
            byte[] value;
            if (!HaValues.TryGetValue(cmd, out value)) value = new byte[0];
            send(Pi(0x01, 0x0B, 0x00, 0x00));
            send(Pi(0x0B, Cat(new byte[] { seq, cmd, (byte)value.Length, 0x00 }, value)));
        }

        void Debug(byte[] f, Action<byte[]> send)
        {
            byte cmd = f[5];
            byte[] data = new byte[0];
            if (cmd == 0x0A)
            {
                uint v;
                Registers.TryGetValue(BitConverter.ToUInt32(f, 6), out v);
                data = BitConverter.GetBytes(v);
            }
            else if (cmd == 0x0B)
            {
                Registers[BitConverter.ToUInt32(f, 6)] = BitConverter.ToUInt32(f, 10);
            }
            send(Pi(0x01, Cat(new byte[] { 0x03, 0x00, cmd, 0x00 }, data)));
        }

        void Dsp(byte[] f, Action<byte[]> send)
        {
            byte[] data = new byte[0];
            if (f[5] == 0x25) data = BitConverter.GetBytes(BitConverter.ToUInt32(f, 6));
            send(Pi(0x01, Cat(new byte[] { 0x04, 0x00, 0x00, 0x00, 0x00, 0x00 }, data)));
        }
    }

    /// <summary>
    /// A 'P''A' frame reader on a serial port: OTA frames carry a 16-bit length at 4, the other
    /// command types an 8-bit one.
    /// </summary>
    public class PaSerial : SerialProtocol
    {
        readonly Func<Headset> _device;

        public PaSerial(Func<Headset> device)
        {
            _device = device;
        }

        public override void Receive(byte[] data)
        {
            Buf.AddRange(data);
            byte[] f;
            while ((f = Next(Buf)) != null)
            {
                lock (this) _device().Handle(f, Send);
            }
        }

        public static byte[] Next(List<byte> buf)
        {
            while (buf.Count >= 2 && (buf[0] != 0x50 || buf[1] != 0x41)) buf.RemoveAt(0);
            if (buf.Count < 6) return null;
            int len = buf[2] == 0x06 ? 6 + (buf[4] | (buf[5] << 8)) : 5 + buf[4];
            if (buf.Count < len) return null;
            byte[] f = buf.GetRange(0, len).ToArray();
            buf.RemoveRange(0, len);
            return f;
        }
    }

    public static class Crc
    {
        public static ushort Crc16(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++) crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }

        public static uint Crc32Mpeg2(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= (uint)b << 24;
                for (int i = 0; i < 8; i++) crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
            return crc;
        }
    }
}
