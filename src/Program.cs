using System;
using System.Windows.Forms;

namespace Nordeza
{
    static class Program
    {
        /// <summary>The program's entry point: shows the main window.</summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
