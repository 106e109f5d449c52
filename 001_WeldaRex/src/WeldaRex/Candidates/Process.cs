/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace WeldaRex.Candidates {
  public class Process 
  {
    public Process()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
