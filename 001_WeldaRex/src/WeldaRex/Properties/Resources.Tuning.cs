namespace WeldaRex.Properties
{
    /// <summary>
    /// The DSP tuning parameter table (Resources/dsp_tuning_params.txt): one row a parameter,
    /// 20 comma-separated columns (0 command index, 5 type UB/U24/F24, 7 name, 8 display name,
    /// 9 width in bits for UB, 10 default, 12 enum "Name=value;...", 16 max, 17 min, 19 user value).
    /// </summary>
    internal partial class Resources
    {
        internal static string dsp_tuning_params { get { return text("dsp_tuning_params.txt"); } }
    }
}
