// Device stand-in: a chip in boot mode speaking 'P''X' command frames with 'p''x' replies: sync,
// register read/write, storage (memory or flash) read/write through more-frames, IOCTL (flash id,
// status, 4K/32K/64K/chip erase, CRC16/CRC32, boot-agent flags), query, OTP, baud change, reboot.
// After the mode switch and the exit from the boot agent it answers HCI as a Ble267Dongle over the
// same flash and registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceStub
{
    public class BootChip : SerialProtocol
    {
        public readonly Ble267Dongle Hci = new Ble267Dongle();
        public uint FlashId = 0x001560C8;
        public readonly byte[] Memory = new byte[0x40000];
        public bool HciMode;
        private bool _modeSwitch;
        private DateTime _lastSync;
        private byte _storType;
        private uint _storAddr, _storLeft;
        private bool _storRead;
        private int _cryptMode;
        private ushort _nonce;
        private uint _cryptPos;

        public BootChip()
        {
            Hci.Registers[0x4001E688] = 0x02791111;      // 279 C
        }

        public override void Receive(byte[] data)
        {
            Hci.Send = Send;
            if (HciMode) { Hci.Receive(data); return; }
            Buf.AddRange(data);
            while (true)
            {
                while (Buf.Count >= 2 && (Buf[0] != 0x50 || Buf[1] != 0x58)) Buf.RemoveAt(0);
                if (Buf.Count < 4) return;
                bool wide = Buf[2] == 0x26;
                if (wide && Buf.Count < 5) return;
                int len = wide ? 5 + BitConverter.ToUInt16(Buf.ToArray(), 3) : 4 + Buf[3];
                if (Buf.Count < len) return;
                byte[] f = Buf.GetRange(0, len).ToArray();
                Buf.RemoveRange(0, len);
                Command(f[2], f.Skip(wide ? 5 : 4).ToArray());
                if (HciMode) { byte[] rest = Buf.ToArray(); Buf.Clear(); if (rest.Length > 0) Hci.Receive(rest); return; }
            }
        }

        private void Reply(byte cmd, params byte[] p)
        {
            Send(Frame(0x70, 0x78, cmd, p));
        }

        private static byte[] Cat(params object[] parts)
        {
            var l = new List<byte>();
            foreach (object o in parts)
            {
                if (o is byte[]) l.AddRange((byte[])o);
                else if (o is uint) l.AddRange(BitConverter.GetBytes((uint)o));
                else l.Add(Convert.ToByte(o));
            }
            return l.ToArray();
        }

        private byte[] Store(byte type) { return type == 0 ? Memory : Hci.Flash; }

        private uint Reg(uint addr) { return Hci.Registers.ContainsKey(addr) ? Hci.Registers[addr] : 0; }

        private void Command(byte cmd, byte[] p)
        {
            if (cmd == 0x26 && _cryptMode != 0 && p.Length > 0)
            {
                // Crypto test: the frame comes back through a keystream of the nonce, so
                // encrypting and decrypting are the same transform.
                byte[] outp = p.Select(x => (byte)(x ^ (byte)((_nonce >> 8) ^ _nonce ^ (_cryptPos++ * 7)))).ToArray();
                Send(Cat(0x70, 0x78, 0x26, BitConverter.GetBytes((ushort)outp.Length), outp));
                return;
            }
            switch (cmd)
            {
                case 0x00:                                            // sync: one answer per burst
                    if ((DateTime.Now - _lastSync).TotalMilliseconds > 200) Reply(0x00);
                    _lastSync = DateTime.Now;
                    break;
                case 0x21: Reply(0x21, Cat(p[0], BitConverter.ToUInt32(p, 1), Reg(BitConverter.ToUInt32(p, 1)))); break;
                case 0x20: Hci.Registers[BitConverter.ToUInt32(p, 1)] = BitConverter.ToUInt32(p, 5); Reply(0x20, 0); break;
                case 0x22:
                case 0x23:
                    _cryptMode = 0;
                    _storRead = cmd == 0x23;
                    _storType = p[0];
                    _storAddr = BitConverter.ToUInt32(p, 1);
                    _storLeft = BitConverter.ToUInt32(p, 5);
                    Reply(cmd, p);
                    break;
                case 0x24:
                case 0x26:
                    {
                        byte[] store = Store(_storType);
                        byte[] chunk;
                        if (_storRead)
                        {
                            chunk = store.Skip((int)_storAddr).Take((int)Math.Min(_storLeft, cmd == 0x24 ? 240u : 512u)).ToArray();
                        }
                        else
                        {
                            Array.Copy(p, 0, store, _storAddr, Math.Min(p.Length, (int)_storLeft));
                            chunk = new byte[0];
                        }
                        uint n = (uint)(_storRead ? chunk.Length : Math.Min(p.Length, (int)_storLeft));
                        _storAddr += n;
                        _storLeft -= n;
                        if (cmd == 0x24) Reply(0x24, chunk);
                        else Send(Cat(0x70, 0x78, 0x26, BitConverter.GetBytes((ushort)chunk.Length), chunk));
                        break;
                    }
                case 0x25:
                    {
                        uint op = BitConverter.ToUInt32(p, 0), p1 = BitConverter.ToUInt32(p, 4), p2 = BitConverter.ToUInt32(p, 8);
                        Reply(0x25, Cat(op, p1, p2, Ioctl(op, p1, p2)));
                        if (op == 1 && _modeSwitch) HciMode = true;
                        break;
                    }
                case 0x30: _modeSwitch = true; Reply(0x30, 0); break;
                case 0xFC: Reply(0xFC, Cat(p[0], Reg(0x4001E688))); break;
                case 0xFD: Reply(0xFD, p[0]); break;
                case 0xE0: _cryptMode = p[0]; _nonce = BitConverter.ToUInt16(p, 1); _cryptPos = 0; Reply(cmd, 0); break;
                case 0x4F: case 0xF0: Reply(cmd, 0); break;
                case 0x90: Reply(0x90, (byte)Hci.Otp.Length, 0x00, 0x01); break;
                case 0x91: Reply(0x91, Hci.Otp[p[0]].Skip(BitConverter.ToUInt16(p, 1)).Take(p[3]).ToArray()); break;
                case 0x92: Array.Copy(p, 3, Hci.Otp[p[0]], BitConverter.ToUInt16(p, 1), p.Length - 3); Reply(0x92, 0); break;
                case 0x93: for (int i = 0; i < 256; i++) Hci.Otp[p[0]][i] = 0xFF; Reply(0x93, 0); break;
                default: Reply(0xFF, cmd); break;
            }
        }

        private uint Ioctl(uint op, uint p1, uint p2)
        {
            byte[] flash = Hci.Flash;
            switch (op)
            {
                case 0x00: return p1 == 0xbabeface ? 0u : 1u;          // plugin hook / boot-agent flag
                case 0x01: return 1;                                   // exit boot agent
                case 0xFA:
                    if (p1 == 0 && p2 == 2) return FlashId;
                    if (p1 == 0 && p2 == 3) return 0;
                    uint size = p1 == 1 ? 0x1000u : p1 == 2 ? 0x8000u : p1 == 3 ? 0x10000u : (uint)flash.Length;
                    uint from = p1 == 0 ? 0 : p2;
                    for (uint i = 0; i < size && from + i < flash.Length; i++) flash[from + i] = 0xFF;
                    return 1;
                case 0xFACC: return Ble267Dongle.Crc16(flash.Skip((int)p1).Take((int)p2).ToArray());
                case 0xFACF: return Ble267Dongle.Crc32(flash.Skip((int)p1).Take((int)p2).ToArray());
            }
            return 0;
        }
    }
}
