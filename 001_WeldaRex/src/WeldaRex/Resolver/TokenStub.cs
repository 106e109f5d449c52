using WeldaRex.Common;

namespace WeldaRex.Resolver
{
    public class TokenStub
    {
        public TokenStub()
        {
            // Runs the shared setup each time an instance is created.
            ReaderProduct.FlushInitializer();
        }
    }
}
