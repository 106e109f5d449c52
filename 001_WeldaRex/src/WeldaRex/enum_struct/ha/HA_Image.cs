using System;

namespace WeldaRex.enum_struct.ha
{
    /// <summary>
    /// The hearing-aid image. Its release list is held only as hidden strings in the scrambled copy,
    /// so it is left empty here: no Version value counts as a release with the V2 fields.
    /// </summary>
    public class HA_Image
    {
        public static string[] _releaseVer = new string[0];
    }
}
