namespace WeldaRex.Rules
{
    /// <summary>
    /// The hidden-string lookup of the scrambled copies. It decodes nothing: every hidden string
    /// comes back empty.
    /// </summary>
    public static class AnnotationAdvisorRule
    {
        public static string AwakeSingleton(int index)
        {
            return string.Empty;
        }
    }
}
