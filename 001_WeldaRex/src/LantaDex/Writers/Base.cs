/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace LantaDex.Writers {
  public class Base 
  {
    public Base()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
