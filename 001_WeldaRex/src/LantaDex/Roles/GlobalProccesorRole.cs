/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace LantaDex.Roles {
  public class GlobalProccesorRole 
  {
    public GlobalProccesorRole()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
