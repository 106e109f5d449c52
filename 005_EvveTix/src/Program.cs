using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("Tests")]

namespace EvveTix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Every page reads the ids and versions of the firmware data file, so it is loaded first.
            Common.updateInfo = new UpdateInfo();
            Application.Run(new appContextDevice());
        }
    }
}
