// Device stand-in: a USB receiver (dongle) linked to a headset. Link-quality commands (remote
// mode, connect, disconnect, connection status) are the dongle's; in remote mode with the link
// up every other command goes on to the headset, else the dongle's own chip answers it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceStub
{
    public class Dongle : Headset
    {
        public readonly Headset Remote;
        public bool RemoteMode;
        public bool Linked = true;
        // Profiles of the link (TX_DG_GET_CONNECT_STATUS_EX mask); TX_DG_CREATE_CONNECT_EX adds its flag.
        public byte Profiles = 0x01;

        public Dongle(Headset remote) : base("dongle", new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 })
        {
            Remote = remote;
            MpData[0xC5] = System.Text.Encoding.ASCII.GetBytes("1A");   // edition ID, as hex text
        }

        public override void Handle(byte[] f, Action<byte[]> send)
        {
            if (f[2] == 0x0E)
            {
                LinkQuality(f, send);
            }
            else if (RemoteMode && Linked)
            {
                Remote.Handle(f, send);
            }
            else
            {
                base.Handle(f, send);
            }
        }

        void LinkQuality(byte[] f, Action<byte[]> send)
        {
            byte cmd = f[5];
            byte[] a = f.Skip(6).ToArray();
            byte[] ev = null;
            switch (cmd)
            {
                case 0xE1: RemoteMode = a[0] == 1; break;
                case 0xE0: ev = new byte[] { (byte)(RemoteMode ? 1 : 0) }; break;
                case 0xE2: Linked = true; break;
                case 0xE5: Linked = true; Profiles |= a[1]; break;
                case 0xE4: case 0xE7: Linked = false; RemoteMode = false; Profiles = 0x01; break;
                case 0xE3: ev = new byte[] { (byte)(Linked ? 0x01 : 0x00) }; break;
                case 0xE6: ev = new byte[] { (byte)(Linked ? Profiles : 0x00) }; break;
                case 0x02: ev = Enumerable.Repeat((byte)0xFF, 10).ToArray(); break;
                case 0x03: ev = new byte[] { 0x00, 0xD8, 0x00, 0x00 }; break;
                case 0x04: ev = new byte[] { 0x00, 0x05 }; break;
                case 0x05: ev = new byte[] { 0x00, 0x10 }; break;
            }
            send(Pi(0x01, 0x0E, 0x00, 0x00));
            if (ev != null)
            {
                var body = new List<byte> { cmd };
                body.AddRange(ev);
                send(Pi(0x0E, body.ToArray()));
            }
        }
    }
}
