/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace WeldaRex.Listeners {
  public class Reader 
  {
    public Reader()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
