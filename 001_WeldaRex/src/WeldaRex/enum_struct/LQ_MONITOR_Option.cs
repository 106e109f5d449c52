namespace WeldaRex.enum_struct
{
    /// <summary>
    /// Option byte of the link-quality monitor enable command.
    /// </summary>
    public enum LQ_MONITOR_Option : byte
    {
        Option_0 = 0,
        Option_1 = 1,
        Option_2 = 2,
        Option_3 = 3,
        Option_4 = 4,
        Option_5 = 5,
    }
}
