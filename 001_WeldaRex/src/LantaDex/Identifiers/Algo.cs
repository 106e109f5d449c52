/*
 * Event payload with three public readonly fields, set once in the constructor after
 * ReaderProduct.FlushInitializer runs.
 */
using System;
using WeldaRex.Common;

namespace LantaDex.Identifiers
{
  public class Algo : EventArgs
  {
    public readonly byte _Property;
    public readonly ushort _Expression;
    /// <summary>
    /// Stores the passed array reference; readonly blocks reassignment, not element changes.
    /// </summary>
    public readonly byte[] pool;
    public Algo(byte itemstart, ushort min_result, byte[] util)
    {
      ReaderProduct.FlushInitializer();

      this._Property = itemstart;
      this._Expression = min_result;
      this.pool = util;
    }
  }
}
