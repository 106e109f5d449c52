namespace WeldaRex.Properties
{
    /// <summary>
    /// Text resources the library reads, embedded from 001_WeldaRex/Resources as
    /// WeldaRex.Properties.&lt;file name&gt;: the part-number lists (one "0x&lt;pa_no&gt;,&lt;name&gt;" line a
    /// part) and the eFuse tables (JSON, handed out zipped and encrypted as the code unpacks them).
    /// </summary>
    internal partial class Resources
    {
        private static string text(string file)
        {
            using (var s = typeof(Resources).Assembly.GetManifestResourceStream("WeldaRex.Properties." + file))
            using (var r = new System.IO.StreamReader(s))
            {
                return r.ReadToEnd();
            }
        }

        private static byte[] packed(string file)
        {
            return Utils.zipEntrypt(text(file));
        }

        internal static string part_no { get { return text("part_no.txt"); } }
        internal static string part_no_267g { get { return text("part_no_267g.txt"); } }
        internal static string part_no_279 { get { return text("part_no_279.txt"); } }
        internal static string part_no_279c { get { return text("part_no_279c.txt"); } }
        internal static string part_no_281 { get { return text("part_no_281.txt"); } }
        internal static string part_no_281c { get { return text("part_no_281c.txt"); } }

        internal static byte[] efuse_table_pir843b_json { get { return packed("efuse_table_pir843b.json"); } }
        internal static byte[] efuse_table_pru267g01_json { get { return packed("efuse_table_pru267g01.json"); } }
        internal static byte[] efuse_table_pru279c01_json { get { return packed("efuse_table_pru279c01.json"); } }
        internal static byte[] efuse_table_pru281a01_json { get { return packed("efuse_table_pru281a01.json"); } }
        internal static byte[] efuse_table_pru327a01_json { get { return packed("efuse_table_pru327a01.json"); } }
    }
}
