using System;
using System.Windows.Forms;

namespace CYVELIA.AR.Remote.ClientApplication
{
    internal static class Program
    {
        /// <summary>
        /// The remote client window; the server address comes from App.config.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
