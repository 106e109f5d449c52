namespace WeldaRex.Specifications
{
    /// <summary>
    /// Empty class with no members, fields or behavior to preserve.
    /// </summary>
    public class CreatorConnection
    {
    }
}
