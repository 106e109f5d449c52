using System;
using WeldaRex.Common;

namespace Bluegiga.BLE.Events.ATTClient
{
  /// <summary>
  /// Event data for one message: two codes, a 16-bit value and a payload.
  /// </summary>
  public class AttributeValueEventArgs : EventArgs
  {
    public readonly byte connection;
    public readonly ushort atthandle;
    public readonly byte type;
    public readonly byte[] value;
    public AttributeValueEventArgs(byte rowres, ushort vis_end, byte nexthelper, byte[] pol2)
    {
      ReaderProduct.FlushInitializer();

      this.connection = rowres;
      this.atthandle = vis_end;
      this.type = nexthelper;
      // The payload is kept by reference, so later caller writes stay visible.
      this.value = pol2;
    }
  }
}
