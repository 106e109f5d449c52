/*
 * Declares a stateless class whose constructor only calls InvocationVisitorResolver.PopFilter.
 */
namespace WeldaRex.Consumers
{
    public class MapperConsumer
    {
        public MapperConsumer()
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
        }
    }
}
