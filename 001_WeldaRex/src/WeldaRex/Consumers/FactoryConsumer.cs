/*
 * Each construction of FactoryConsumer calls InvocationVisitorResolver.PopFilter once.
 */
using WeldaRex.Resolver;
namespace WeldaRex.Consumers
{
    public class FactoryConsumer
    {
        public FactoryConsumer()
        {
            InvocationVisitorResolver.PopFilter();
        }
    }
}
