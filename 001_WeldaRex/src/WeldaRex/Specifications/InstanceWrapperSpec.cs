/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace WeldaRex.Specifications {
  public class InstanceWrapperSpec 
  {
    public InstanceWrapperSpec()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
