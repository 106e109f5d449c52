namespace WeldaRex.mmi_util
{
    /// <summary>
    /// Empty class with no members, fields or behavior to preserve.
    /// </summary>
    public class FullImageRW
    {
    }
}
