// Device stand-in: a BLE267 dongle speaking HCI over H4 at 921600. Commands (type 0x01, or 0x0B for
// the register access) are answered with Command Complete or Command Status events; LE Create
// Connection completes with an LE meta event; ACL packets get Number Of Completed Packets and the
// ATT answer (MTU exchange, find information, read by type). ATT writes to the PA/PI write handle go
// to Headset and its PI bytes come back as notifications. Vendor commands keep their state: flash
// (read, write, erase, CRC16/CRC32), registers, NVDS, OTP blocks, an I2C slave, and the LE RF tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceStub
{
    public class Ble267Dongle : SerialProtocol
    {
        public static readonly byte[] WriteUuid = Ble112Dongle.WriteUuid;
        public static readonly byte[] NotifyUuid = Ble112Dongle.NotifyUuid;
        public const ushort WriteHandle = 0x0010, NotifyHandle = 0x0012;

        public Func<byte[], byte[]> Headset = b => new byte[0];
        public byte Rssi = 60;                       // magnitude: the host reads it as -60
        public ushort Mtu = 247;
        public readonly byte[] Flash = Enumerable.Repeat((byte)0xFF, 0x200000).ToArray();
        public readonly Dictionary<uint, uint> Registers = new Dictionary<uint, uint> { { 0x4001E688, 0x00267C01 } };
        public readonly Dictionary<byte, byte[]> Nvds = new Dictionary<byte, byte[]>();
        public readonly byte[][] Otp = Enumerable.Range(0, 4).Select(i => Enumerable.Repeat((byte)0xFF, 256).ToArray()).ToArray();
        public readonly Dictionary<byte, byte[]> I2cSlaves = new Dictionary<byte, byte[]> { { 0x50, new byte[256] } };
        public readonly List<ushort> Connections = new List<ushort>();
        private DateTime _rxTestStart;

        public override void Receive(byte[] data)
        {
            Buf.AddRange(data);
            while (Buf.Count > 0)
            {
                int len;
                if (Buf[0] == 0x01 || Buf[0] == 0x0B) len = Buf.Count >= 4 ? 4 + Buf[3] : int.MaxValue;
                else if (Buf[0] == 0x02) len = Buf.Count >= 5 ? 5 + BitConverter.ToUInt16(Buf.ToArray(), 3) : int.MaxValue;
                else { Buf.RemoveAt(0); continue; }
                if (Buf.Count < len) return;
                byte[] f = Buf.GetRange(0, len).ToArray();
                Buf.RemoveRange(0, len);
                if (f[0] == 0x02) Acl(f); else Command(BitConverter.ToUInt16(f, 1), f.Skip(4).ToArray());
            }
        }

        private void Event(byte code, params byte[] p)
        {
            var f = new List<byte> { 0x04, code, (byte)p.Length };
            f.AddRange(p);
            Send(f.ToArray());
            Thread.Sleep(10);
        }

        private void Complete(ushort opcode, params byte[] ret)
        {
            Event(0x0E, new byte[] { 1 }.Concat(BitConverter.GetBytes(opcode)).Concat(ret).ToArray());
        }

        private static byte[] Ok(params byte[] data) { return new byte[] { 0 }.Concat(data).ToArray(); }

        private uint U32(byte[] p, int i) { return BitConverter.ToUInt32(p, i); }

        private void Command(ushort op, byte[] p)
        {
            switch (op)
            {
                case 0x0C03: Complete(op, Ok()); break;                                     // reset
                case 0x1405: Complete(op, Ok(p[0], p[1], Rssi)); break;                     // read RSSI
                case 0x200D:                                                                 // LE create connection
                    {
                        Event(0x0F, 0, 1, (byte)op, (byte)(op >> 8));
                        ushort h = (ushort)(0x0040 + Connections.Count);
                        Connections.Add(h);
                        var cc = new List<byte> { 0x01, 0x00 };
                        cc.AddRange(BitConverter.GetBytes(h));
                        cc.Add(0x00);
                        cc.Add(p[5]);
                        cc.AddRange(p.Skip(6).Take(6));
                        cc.AddRange(new byte[] { 0x18, 0x00, 0x00, 0x00, 0xE8, 0x03, 0x00 });
                        Event(0x3E, cc.ToArray());
                        break;
                    }
                case 0x0406:                                                                 // disconnect
                    Event(0x0F, 0, 1, (byte)op, (byte)(op >> 8));
                    Connections.Remove(BitConverter.ToUInt16(p, 0));
                    Event(0x05, 0, p[0], p[1], 0x16);
                    break;
                case 0xFD04: Complete(op, Ok(BitConverter.GetBytes(Reg(U32(p, 1))))); break; // register read
                case 0xFD03:                                                                 // register write addr, mask, data
                    {
                        uint addr = U32(p, 1), mask = U32(p, 5), val = U32(p, 9);
                        Registers[addr] = (Reg(addr) & ~mask) | (val & mask);
                        Complete(op, Ok());
                        break;
                    }
                case 0xFF83: Complete(op, Ok(Flash.Skip((int)U32(p, 0)).Take((int)U32(p, 4)).ToArray())); break;
                case 0xFF84: Array.Copy(p, 8, Flash, U32(p, 0), U32(p, 4)); Complete(op, Ok()); break;
                case 0xFF8B: for (uint i = 0; i < U32(p, 4); i++) Flash[U32(p, 0) + i] = 0xFF; Complete(op, Ok()); break;
                case 0xFF8C: Complete(op, Ok(BitConverter.GetBytes(Crc16(Flash.Skip((int)U32(p, 0)).Take((int)U32(p, 4)).ToArray())))); break;
                case 0xFF8E: Complete(op, Ok(BitConverter.GetBytes(Crc32(Flash.Skip((int)U32(p, 0)).Take((int)U32(p, 4)).ToArray())))); break;
                case 0xFF98: Complete(op, Nvds.ContainsKey(p[0]) ? Ok(Nvds[p[0]]) : new byte[] { 0x02 }); break;
                case 0xFF99: Nvds[p[0]] = p.Skip(1).ToArray(); Complete(op, Ok()); break;
                case 0xFF90: Complete(op, Ok((byte)Otp.Length, 0x00, 0x01)); break;         // OTP info: blocks, block size
                case 0xFF91: Complete(op, Ok(Otp[p[0]].Skip(BitConverter.ToUInt16(p, 1)).Take(BitConverter.ToUInt16(p, 3)).ToArray())); break;
                case 0xFF92: Array.Copy(p, 5, Otp[p[0]], BitConverter.ToUInt16(p, 1), BitConverter.ToUInt16(p, 3)); Complete(op, Ok()); break;
                case 0xFF93: for (int i = 0; i < 256; i++) Otp[p[0]][i] = 0xFF; Complete(op, Ok()); break;
                case 0xFF87:                                                                 // I2C write: slave, len, [reg addr..] data
                    if (!I2cSlaves.ContainsKey(p[0])) { Complete(op, 0x01); break; }
                    Array.Copy(p, 3, I2cSlaves[p[0]], p[2], p[1] - 1);
                    Complete(op, Ok());
                    break;
                case 0xFF88:                                                                 // I2C random read: slave, addr, addr size, len
                    if (!I2cSlaves.ContainsKey(p[0])) { Complete(op, 0x01); break; }
                    Complete(op, Ok(I2cSlaves[p[0]].Skip(BitConverter.ToUInt16(p, 1)).Take(p[4]).ToArray()));
                    break;
                case 0x201D: case 0x2033: _rxTestStart = DateTime.Now; Complete(op, Ok()); break;   // LE receiver test
                case 0x201E: case 0x2034: Complete(op, Ok()); break;                               // LE transmitter test
                case 0x201F:                                                                       // LE test end: packets received
                    ushort n = _rxTestStart == default(DateTime) ? (ushort)0 : (ushort)Math.Min(0xFFFF, (DateTime.Now - _rxTestStart).TotalMilliseconds / 0.625);
                    _rxTestStart = default(DateTime);
                    Complete(op, Ok(BitConverter.GetBytes(n)));
                    break;
                default: Complete(op, Ok()); break;
            }
        }

        private uint Reg(uint addr) { return Registers.ContainsKey(addr) ? Registers[addr] : 0; }

        private void Acl(byte[] f)
        {
            ushort h = (ushort)(BitConverter.ToUInt16(f, 1) & 0x0EFF);
            Event(0x13, 1, (byte)h, (byte)(h >> 8), 1, 0);
            if (!Connections.Contains(h)) return;
            byte[] att = f.Skip(9).ToArray();
            switch (att[0])
            {
                case 0x02: Att(h, 0x03, BitConverter.GetBytes(Mtu)); break;
                case 0x04:
                    Att(h, 0x05, new byte[] { 0x01, 0x01, 0x00, 0x00, 0x28, 0x03, 0x00, 0x00, 0x2A, 0x0F, 0x00, 0x03, 0x28, 0x13, 0x00, 0x02, 0x29 });
                    break;
                case 0x08:
                    {
                        byte[] uuid = att.Skip(5).ToArray();
                        ushort found = uuid.SequenceEqual(WriteUuid) || uuid.SequenceEqual(new byte[] { 0x11, 0xB5 }) ? WriteHandle
                            : uuid.SequenceEqual(NotifyUuid) || uuid.SequenceEqual(new byte[] { 0x12, 0xB5 }) ? NotifyHandle : (ushort)0;
                        if (found == 0) Att(h, 0x01, 0x08, att[1], att[2], 0x0A);
                        else Att(h, 0x09, new byte[] { 0x02 }.Concat(BitConverter.GetBytes(found)).ToArray());
                        break;
                    }
                case 0x52:
                    if (BitConverter.ToUInt16(att, 1) == WriteHandle)
                    {
                        byte[] answer = Headset(att.Skip(3).ToArray());
                        for (int i = 0; i < answer.Length; i += Mtu - 3)
                        {
                            Att(h, 0x1B, BitConverter.GetBytes(NotifyHandle).Concat(answer.Skip(i).Take(Mtu - 3)).ToArray());
                        }
                    }
                    break;
            }
        }

        private void Att(ushort h, byte opcode, params byte[] pdu)
        {
            var f = new List<byte> { 0x02 };
            f.AddRange(BitConverter.GetBytes(h));
            f.AddRange(BitConverter.GetBytes((ushort)(pdu.Length + 5)));
            f.AddRange(BitConverter.GetBytes((ushort)(pdu.Length + 1)));
            f.AddRange(new byte[] { 0x04, 0x00, opcode });
            f.AddRange(pdu);
            Send(f.ToArray());
            Thread.Sleep(10);
        }

        public static ushort Crc16(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++) crc = (ushort)((crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1);
            }
            return crc;
        }

        public static uint Crc32(byte[] data)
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
