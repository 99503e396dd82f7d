/*
 * Runs the editor's main window on a single-threaded apartment thread, which Windows Forms needs.
 */
using System;
using System.Windows.Forms;

namespace GalaxyForge
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
