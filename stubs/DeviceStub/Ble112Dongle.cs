// Device stand-in: a BLE112 dongle speaking BGAPI at 115200. It answers the commands the library
// sends (connect direct, find information, read by type, write attribute, RSSI, disconnect, update)
// and raises the events that follow. The headset behind it has the PA/PI write and notify
// characteristics; PA frames written there go to Headset and its PI replies come back as notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceStub
{
    public class Ble112Dongle : SerialProtocol
    {
        public static readonly byte[] WriteUuid = { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x11, 0xB5, 0x57, 0x41 };
        public static readonly byte[] NotifyUuid = { 0xB1, 0xFC, 0x0F, 0xE3, 0x47, 0xD5, 0x9B, 0x85, 0xB5, 0xAE, 0x29, 0xD1, 0x12, 0xB5, 0x57, 0x41 };
        public const ushort WriteHandle = 0x0010, NotifyHandle = 0x0012, NameHandle = 0x0003;

        /// <summary>
        /// The headset's PA/PI side: takes one written chunk, returns the PI bytes it sends back.
        /// </summary>
        public Func<byte[], byte[]> Headset = b => new byte[0];
        public string DeviceName = "Stub Headset";
        public sbyte Rssi = -60;
        public readonly Dictionary<byte, byte[]> Connections = new Dictionary<byte, byte[]>();

        private SortedDictionary<ushort, byte[]> Attributes()
        {
            return new SortedDictionary<ushort, byte[]>
            {
                { 0x0001, new byte[] { 0x00, 0x28 } },
                { NameHandle, new byte[] { 0x00, 0x2A } },
                { 0x000F, new byte[] { 0x03, 0x28 } },
                { WriteHandle, WriteUuid },
                { NotifyHandle, NotifyUuid },
                { 0x0013, new byte[] { 0x02, 0x29 } },
            };
        }

        public override void Receive(byte[] data)
        {
            Buf.AddRange(data);
            while (Buf.Count >= 4)
            {
                int len = ((Buf[0] & 0x07) << 8) + Buf[1];
                if (Buf.Count < 4 + len) return;
                byte[] f = Buf.GetRange(0, 4 + len).ToArray();
                Buf.RemoveRange(0, f.Length);
                if ((f[0] & 0x80) == 0) Command(f[2], f[3], f.Skip(4).ToArray());
            }
        }

        private void Reply(byte type, byte cls, byte cmd, params byte[] p)
        {
            var f = new List<byte> { type, (byte)p.Length, cls, cmd };
            f.AddRange(p);
            Send(f.ToArray());
            // Frames go out one at a time so that each reaches the host in its own read.
            Thread.Sleep(40);
        }

        private static byte[] Cat(params object[] parts)
        {
            var l = new List<byte>();
            foreach (object o in parts)
            {
                if (o is byte[]) l.AddRange((byte[])o);
                else if (o is ushort) l.AddRange(BitConverter.GetBytes((ushort)o));
                else l.Add(Convert.ToByte(o));
            }
            return l.ToArray();
        }

        private void Command(byte cls, byte cmd, byte[] p)
        {
            const byte RSP = 0x00, EVT = 0x80;
            if (cls == 6 && cmd == 3)                       // gap_connect_direct
            {
                byte conn = (byte)Enumerable.Range(0, 8).First(i => !Connections.ContainsKey((byte)i));
                byte[] addr = p.Take(6).ToArray();
                Connections[conn] = addr;
                Reply(RSP, 6, 3, Cat((ushort)0, conn));
                Reply(EVT, 3, 0, Cat(conn, 0x05, addr, p[6], (ushort)40, (ushort)1000, (ushort)0, 0xFF));
            }
            else if (cls == 4 && cmd == 3)                  // attclient_find_information
            {
                byte conn = p[0];
                Reply(RSP, 4, 3, Cat(conn, (ushort)0));
                foreach (var a in Attributes())
                {
                    Reply(EVT, 4, 4, Cat(conn, a.Key, (byte)a.Value.Length, a.Value));
                }
                Reply(EVT, 4, 1, Cat(conn, (ushort)0, (ushort)0xFFFF));
            }
            else if (cls == 4 && cmd == 2)                  // attclient_read_by_type
            {
                byte conn = p[0];
                byte[] uuid = p.Skip(6).Take(p[5]).ToArray();
                Reply(RSP, 4, 2, Cat(conn, (ushort)0));
                foreach (var a in Attributes().Where(a => a.Value.SequenceEqual(uuid)))
                {
                    byte[] value = a.Key == NameHandle ? System.Text.Encoding.ASCII.GetBytes(DeviceName) : new byte[0];
                    Reply(EVT, 4, 5, Cat(conn, a.Key, 3, (byte)value.Length, value));
                }
                Reply(EVT, 4, 1, Cat(conn, (ushort)0, (ushort)0));
            }
            else if (cls == 4 && cmd == 6)                  // attclient_attribute_write
            {
                byte conn = p[0];
                ushort handle = BitConverter.ToUInt16(p, 1);
                Reply(RSP, 4, 6, Cat(conn, (ushort)(Connections.ContainsKey(conn) ? 0 : 0x0186)));
                if (handle == WriteHandle && Connections.ContainsKey(conn))
                {
                    byte[] answer = Headset(p.Skip(4).Take(p[3]).ToArray());
                    for (int i = 0; i < answer.Length; i += 20)
                    {
                        byte[] chunk = answer.Skip(i).Take(20).ToArray();
                        Reply(EVT, 4, 5, Cat(conn, NotifyHandle, 1, (byte)chunk.Length, chunk));
                    }
                }
            }
            else if (cls == 3 && cmd == 1)                  // connection_get_rssi
            {
                Reply(RSP, 3, 1, Cat(p[0], (byte)Rssi));
            }
            else if (cls == 3 && cmd == 0)                  // connection_disconnect
            {
                bool known = Connections.Remove(p[0]);
                Reply(RSP, 3, 0, Cat(p[0], (ushort)(known ? 0 : 0x0186)));
                if (known) Reply(EVT, 3, 4, Cat(p[0], (ushort)0x0216));
            }
            else if (cls == 3 && cmd == 2)                  // connection_update
            {
                Reply(RSP, 3, 2, Cat(p[0], (ushort)0));
            }
            else if (cls == 6 && cmd == 4)                  // gap_end_procedure
            {
                Reply(RSP, 6, 4, Cat((ushort)0));
            }
        }
    }
}
