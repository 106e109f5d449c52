// Device stand-in: the CBC charging-box jig. It answers 'C''B' command frames with 'c''b' replies,
// keeps its adapter settings, and relays CBC2 commands to two earbuds (right, left) whose address,
// voltage, name, version and MP data ids it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DeviceStub
{
    public class CbcJig : SerialProtocol
    {
        public class Bud
        {
            public byte[] BdAddr;          // lowest byte first
            public ushort VoltageMv;
            public string Name;
            public byte[] SubVersion;
            public byte[] MpDataIds = { 0x01, 0x02 };
        }

        public readonly Bud[] Buds =
        {
            new Bud { BdAddr = new byte[] { 0x66, 0x55, 0x44, 0x33, 0x22, 0x11 }, VoltageMv = 4012, Name = "Stub-R", SubVersion = new byte[] { 1, 2, 3 } },
            new Bud { BdAddr = new byte[] { 0x67, 0x55, 0x44, 0x33, 0x22, 0x11 }, VoltageMv = 3987, Name = "Stub-L", SubVersion = new byte[] { 1, 2, 4 } },
        };
        public uint AdapOnDelay = 500, AdapOffDelay = 100;
        public byte AdapAutoOff = 1;
        public bool AdapHigh;
        public readonly List<string> Log = new List<string>();

        public override void Receive(byte[] data)
        {
            Buf.AddRange(data);
            byte[] f;
            while ((f = NextFrame(0x43, 0x42)) != null)
            {
                byte[] p = f.Skip(4).ToArray();
                byte[] reply = Handle(f[2], p);
                Send(reply == null ? Frame(0x63, 0x62, 0xFF, f[2]) : Frame(0x63, 0x62, f[2], reply));
            }
        }

        private byte[] Handle(byte cmd, byte[] p)
        {
            switch (cmd)
            {
                case 0x00: return new byte[] { 0 };                          // alive
                case 0x01: return new byte[] { 7, 2 };                       // version 2.7
                case 0x02: return new byte[] { 0 }.Concat(BitConverter.GetBytes((ushort)(p[0] == 1 ? 120 : 110))).ToArray();
                case 0x10: return new byte[] { 0 }.Concat(BitConverter.GetBytes(AdapOnDelay)).ToArray();
                case 0x11: AdapOnDelay = BitConverter.ToUInt32(p, 0); return new byte[] { 0 };
                case 0x12: return new byte[] { 0 }.Concat(BitConverter.GetBytes(AdapOffDelay)).ToArray();
                case 0x13: AdapOffDelay = BitConverter.ToUInt32(p, 0); return new byte[] { 0 };
                case 0x14: return new byte[] { 0, AdapAutoOff };
                case 0x15: AdapAutoOff = p[0]; return new byte[] { 0 };
                case 0x20: Log.Add("CBC_CMD " + p[0].ToString("X2")); return new byte[] { 0 };
                case 0x22: AdapHigh = p[0] == 1; Log.Add(AdapHigh ? "ADAP_ON" : "ADAP_OFF"); return new byte[] { 0 };
                case 0xFE: Log.Add("CBC_RAW " + BitConverter.ToString(p)); return new byte[] { 0 };
                case 0x61: return Cbc2(p);
            }
            return null;
        }

        /// <summary>
        /// [on 2][off 2][auto_off][tx_len][cbc_cmd..][crc8]: answers with a [status][len][data] block
        /// for each bud, right first.
        /// </summary>
        private byte[] Cbc2(byte[] p)
        {
            byte[] cmd = p.Skip(6).Take(p[5]).ToArray();
            var reply = new List<byte>();
            foreach (Bud b in Buds)
            {
                byte[] d;
                switch (cmd[0])
                {
                    case 0x52: d = BitConverter.GetBytes(b.VoltageMv); break;
                    case 0x54: d = b.BdAddr; break;
                    case 0x55: d = Encoding.ASCII.GetBytes(b.Name); break;
                    case 0x57: d = b.MpDataIds; break;
                    case 0x59: d = b.SubVersion; break;
                    default: d = cmd; break;                              // echoed
                }
                reply.Add(0);
                reply.Add((byte)d.Length);
                reply.AddRange(d);
            }
            Log.Add("CBC2 " + BitConverter.ToString(cmd));
            return reply.ToArray();
        }
    }
}
