// Device stand-in: the base of the protocols a stand-in serial port speaks (bytes from the library
// come in through Receive, replies go out through Send).
using System;
using System.Collections.Generic;

namespace DeviceStub
{
    public abstract class SerialProtocol
    {
        public Action<byte[]> Send = b => { };
        /// <summary>
        /// The pty slave the host opens (/dev/pts/N), set by SerialHost.
        /// </summary>
        public string Slave = "";
        protected readonly List<byte> Buf = new List<byte>();

        public abstract void Receive(byte[] data);

        /// <summary>
        /// Takes one frame [h0 h1 cmd len payload] off the buffer, skipping bytes before h0 h1.
        /// </summary>
        protected byte[] NextFrame(byte h0, byte h1)
        {
            while (Buf.Count >= 2 && (Buf[0] != h0 || Buf[1] != h1)) Buf.RemoveAt(0);
            if (Buf.Count < 4 || Buf.Count < 4 + Buf[3]) return null;
            byte[] f = Buf.GetRange(0, 4 + Buf[3]).ToArray();
            Buf.RemoveRange(0, f.Length);
            return f;
        }

        protected static byte[] Frame(byte h0, byte h1, byte cmd, params byte[] payload)
        {
            var f = new List<byte> { h0, h1, cmd, (byte)payload.Length };
            f.AddRange(payload);
            return f.ToArray();
        }
    }
}
