/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace LantaDex.Identifiers {
  public class TagConfigurationID 
  {
    public TagConfigurationID()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
