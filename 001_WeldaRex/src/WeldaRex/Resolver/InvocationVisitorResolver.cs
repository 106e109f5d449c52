namespace WeldaRex.Resolver
{
    /// <summary>
    /// Called first by the scrambled copies' constructors; it does nothing.
    /// </summary>
    public static class InvocationVisitorResolver
    {
        public static void PopFilter()
        {
        }
    }
}
