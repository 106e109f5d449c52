/*
 * Event payload of one byte and two ushort values, stored in readonly fields after the constructor
 * first calls ReaderProduct.FlushInitializer.
 */
using System;
using WeldaRex.Common;

namespace LantaDex.Identifiers
{
  public class Template : EventArgs
  {
    public readonly byte proxy;
    public readonly ushort m_Task;
    public readonly ushort _Database;
    public Template(byte spec_Position, ushort ID_attr, ushort insert_SERVAt)
    {
      ReaderProduct.FlushInitializer();

      this.proxy = spec_Position;
      this.m_Task = ID_attr;
      this._Database = insert_SERVAt;
    }
  }
}
