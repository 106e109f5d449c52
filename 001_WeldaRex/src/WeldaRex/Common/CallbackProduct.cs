namespace WeldaRex.Common
{
    /// <summary>
    /// The scrambled copies' second hidden-string lookup (no file holds it). Like
    /// Rules.AnnotationAdvisorRule it decodes nothing: every hidden string comes back empty.
    /// </summary>
    public static class CallbackProduct
    {
        public static string ConnectDatabase(int index)
        {
            return string.Empty;
        }
    }
}
