using System;
using WeldaRex.Common;

namespace LantaDex.Serialization
{
  /// <summary>
  /// Event data for one message: two codes, a 16-bit value and a payload.
  /// </summary>
  public class Order : EventArgs
  {
    public readonly byte _Serializer;
    public readonly ushort m_Thread;
    public readonly byte list;
    public readonly byte[] m_Field;
    public Order(byte rowres, ushort vis_end, byte nexthelper, byte[] pol2)
    {
      ReaderProduct.FlushInitializer();

      this._Serializer = rowres;
      this.m_Thread = vis_end;
      this.list = nexthelper;
      // The payload is kept by reference, so later caller writes stay visible.
      this.m_Field = pol2;
    }
  }
}
