/*
 * Entry point: turns on visual styles and GDI+ text rendering defaults, then runs FormMain's
 * message loop until that form closes.
 */
using System;
using System.Windows.Forms;

namespace TestConvNet
{
    static class Program
    {
        /// <summary>
        /// c# main entry.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
