// Device stand-in: the UIC fixture board. It answers 'P''I' command frames with 'p''i' replies:
// alive, firmware version, and CBIT pins it keeps set or cleared.
using System;
using System.Linq;

namespace DeviceStub
{
    public class UicBoard : SerialProtocol
    {
        public uint Version = 0x01020304;
        public readonly bool[] CbitPins = new bool[16];

        public override void Receive(byte[] data)
        {
            Buf.AddRange(data);
            byte[] f;
            while ((f = NextFrame(0x50, 0x49)) != null)
            {
                switch (f[2])
                {
                    case 0: Send(Frame(0x70, 0x69, 0)); break;
                    case 6: Send(Frame(0x70, 0x69, 6, BitConverter.GetBytes(Version))); break;
                    case 10:
                        if (f[4] < CbitPins.Length)
                        {
                            CbitPins[f[4]] = f[5] == 1;
                            Send(Frame(0x70, 0x69, 10, f[4], f[5]));
                        }
                        break;
                }
            }
        }
    }
}
