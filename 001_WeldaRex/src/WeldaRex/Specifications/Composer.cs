/*
 * Event payload of a byte and a ushort, kept in readonly fields set after
 * ReaderProduct.FlushInitializer runs.
 */
using System;
using WeldaRex.Common;

namespace WeldaRex.Specifications
{
  public class Composer : EventArgs
  {
    public readonly byte method;
    public readonly ushort m_Resolver;
    public Composer(byte paramY, ushort length_attr)
    {
      ReaderProduct.FlushInitializer();

      this.method = paramY;
      this.m_Resolver = length_attr;
    }
  }
}
