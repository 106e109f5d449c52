/*
 * Event payload for a connection status: the constructor first calls
 * ReaderProduct.FlushInitializer, then copies its eight arguments one-to-one, in parameter order,
 * into public readonly fields.
 */
using System;
using WeldaRex.Common;

namespace Bluegiga.BLE.Events.Connection
{
  public class StatusEventArgs : EventArgs
  {
    public readonly byte connection;
    public readonly byte flags;
    /// <summary>
    /// Holds the caller's array reference itself, so later changes to that array's elements show
    /// through here despite readonly.
    /// </summary>
    public readonly byte[] address;
    public readonly byte _Utils;
    public readonly ushort m_Global;
    public readonly ushort m_Client;
    public readonly ushort m_Printer;
    public readonly byte broadcaster;
    public StatusEventArgs(byte identlow, byte min_attr, byte[] comp, byte ID_map2, ushort ord3_Position, ushort ID_task4, ushort numord5, byte positionreference6)
    {
      ReaderProduct.FlushInitializer();

      this.connection = identlow;
      this.flags = min_attr;
      this.address = comp;
      this._Utils = ID_map2;
      this.m_Global = ord3_Position;
      this.m_Client = ID_task4;
      this.m_Printer = numord5;
      this.broadcaster = positionreference6;
    }
  }
}
