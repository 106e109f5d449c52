/*
 * Its constructor does nothing but call ReaderProduct.FlushInitializer on each construction.
 */
using WeldaRex.Common;

namespace WeldaRex.Records {
  public class BaseRuleRecord 
  {
    public BaseRuleRecord()
    {
      ReaderProduct.FlushInitializer();
    }
  }
}
