namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// The hearing-aid image; its layout is in HA_Image.Container.cs.
    /// </summary>
    public partial class HA_Image
    {
        /// <summary>
        /// Release list: held only as hidden strings in the scrambled copy, so left empty. A
        /// DSP-parameter table whose Version is a release reads and writes its V2 fields.
        /// </summary>
        public static string[] _releaseVer = new string[0];
    }
}
