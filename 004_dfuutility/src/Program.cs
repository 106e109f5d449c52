/*
 * Starts the application by loading two embedded assemblies and then running the main dialog. The
 * localization assembly is chosen by the current UI culture name, falling back to en-US. A second
 * library is loaded only if its SHA-256 matches a stored digest. Both assemblies are kept in
 * static fields. An AssemblyResolve handler returns them when the runtime asks for them by name.
 * The handler is registered before MainDlg is created, so lookups triggered by the dialog can be
 * answered.
 */
namespace dfu_utility {
    using System;
    using System.Windows.Forms;

    internal static class Program {
        /// <summary>
        /// These constants replace the matching %%...%% placeholders in Utils.ParseResourceString.
        /// </summary>
        public const string REALTEK_DFU_PACKAGE_VERSION = "3.1.1.14";

        public const string HOLTEK_DFU_PACKAGE_VERSION = "100.1.1.18";

        public const string MIDGAR_DFU_PACKAGE_VERSION = "10.1.1.12";

        public const string DFU_PRODUCT_NAME = "G435";

        /// <summary>
        /// Stays null when the embedded bytes fail the hash check in Main.
        /// </summary>
        public static System.Reflection.Assembly MelroVex;

        private static System.Reflection.Assembly Localization;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [STAThread]
        private static void Main() {
            // SetProcessDPIAware exists only from Windows Vista (major version 6) onward, so it is
            // called only there (and not on other systems, whose user32 has none).
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT && System.Environment.OSVersion.Version.Major >= 6) {
                SetProcessDPIAware();
            }

            // Looks up a resource named after the culture, such as "de-DE"; null means no
            // localization is embedded for that culture.
            byte[] ba = ((byte[])(Resources.Files.ResourceManager.GetObject(System.Threading.Thread.CurrentThread.CurrentUICulture.Name)));
            if (ba == null) {
                // Switching the UI culture keeps later culture-based resource lookups in step with
                // the en-US bytes loaded here.
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US", false);
                ba = Resources.Files.en_US;
            }

            Localization = System.Reflection.Assembly.Load(ba);

            byte[] bMelroVex = Resources.Files.LantaDex;
            byte[] computed = Utils.ComputeSha256Hash(bMelroVex);
            // The library is loaded only when its SHA-256 matches. Otherwise MelroVex stays null,
            // and requests for LantaDex resolve to null.
            if (System.Linq.Enumerable.SequenceEqual(computed, MelroVexSha)) {
                MelroVex = System.Reflection.Assembly.Load(bMelroVex);
            }

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainDlg());
        }

        /// <summary>
        /// Returning null tells the runtime this handler cannot supply the assembly, so the load
        /// fails as usual.
        /// </summary>
        private static System.Reflection.Assembly MyResolveEventHandler(object sender, ResolveEventArgs args) {
            System.Reflection.AssemblyName asm = new System.Reflection.AssemblyName(args.Name);
            if (asm.Name == "localization") {
                return Localization;
            }

            if (asm.Name == "LantaDex") {
                return MelroVex;
            }

            // Satellite resource requests for this executable, named "<assembly name>.resources",
            // are also answered with the localization assembly.
            if (asm.Name == (System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".resources")) {
                return Localization;
            }

            return null;
        }

        /// <summary>
        /// Expected digest, compared byte by byte with SequenceEqual in Main.
        /// </summary>
        private static readonly byte[] MelroVexSha = new byte[] { 0xE1, 0x09, 0xAA, 0xC3, 0x3D, 0x28, 0xDE, 0x2D, 0x04, 0x00, 0x42, 0x21, 0x82, 0x62, 0x18, 0x14, 0x4A, 0x5D, 0xD6, 0x57, 0x09, 0x1A, 0xEF, 0x42, 0xAB, 0xCD, 0xE1, 0xDD, 0xEE, 0x78, 0xEB, 0xDF };
    }
}
