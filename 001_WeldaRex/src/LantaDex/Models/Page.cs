/*
 * Event payload holding six constructor values in readonly fields plus two mutable fields, all
 * filled after ReaderProduct.FlushInitializer runs.
 */
using System;
using WeldaRex.Common;

namespace LantaDex.Models
{
  public class Page : EventArgs
  {
    public readonly sbyte decorator;
    public readonly byte m_Setter;
    public readonly byte[] m_Context;
    public readonly byte dic;
    public readonly byte m_Event;
    public readonly byte[] policy;
    /// <summary>
    /// Mutable, and set to an empty string in the constructor rather than left null.
    /// </summary>
    public string helper;
    /// <summary>
    /// Starts equal to decorator but, unlike it, can be reassigned, so the two may differ later.
    /// </summary>
    public sbyte m_Strategy;
    public Page(sbyte IDitem, byte visitor_X, byte[] control, byte t2min, byte pred3length, byte[] v4)
    {
      ReaderProduct.FlushInitializer();

      this.helper = "";
      this.decorator = IDitem;
      this.m_Setter = visitor_X;
      this.m_Context = control;
      this.dic = t2min;
      this.m_Event = pred3length;
      this.policy = v4;
      this.m_Strategy = IDitem;
    }
  }
}
