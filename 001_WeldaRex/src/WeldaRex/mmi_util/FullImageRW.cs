namespace WeldaRex.mmi_util
{
    /// <summary>
    /// The full-image reader/writer a customer-data view is handed (IFormViewCustData.SetFullImageRW).
    /// No file uses any member of it and nothing implements that view, so it declares none.
    /// </summary>
    public class FullImageRW
    {
    }
}
