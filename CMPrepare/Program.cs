/*
 * Starts the Windows Forms app with visual styles and GDI text rendering as the default, then runs
 * FormCMPrepare on an STA thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace CMPrepare
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormCMPrepare());
        }
    }
}
