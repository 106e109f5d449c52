/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace LantaDex.Visitors {
  public class Mock 
  {
    public Mock()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
