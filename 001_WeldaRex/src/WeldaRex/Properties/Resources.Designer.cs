namespace WeldaRex.Properties
{
    /// <summary>
    /// Strongly typed access to the library's resources (WeldaRex.Properties.Resources.resources).
    /// An entry that the embedded resources do not hold reads as null.
    /// </summary>
    internal partial class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("WeldaRex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        private static string str(string name)
        {
            try { return ResourceManager.GetString(name, Culture); }
            catch (global::System.Resources.MissingManifestResourceException) { return null; }
        }

        private static object obj(string name)
        {
            try { return ResourceManager.GetObject(name, Culture); }
            catch (global::System.Resources.MissingManifestResourceException) { return null; }
        }

        internal static string GD_QuadModeEnable { get { return str("GD_QuadModeEnable"); } }
        internal static byte[] PRU267C_plugin_20190507 { get { return (byte[])obj("PRU267C_plugin_20190507"); } }
        internal static byte[] PRU267G_plugin_20190808 { get { return (byte[])obj("PRU267G_plugin_20190808"); } }
        internal static byte[] PRU279C_plugin_20210318 { get { return (byte[])obj("PRU279C_plugin_20210318"); } }
    }
}
