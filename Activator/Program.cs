/*
 * Starts the activation dialog as the process's only window, with visual styles enabled.
 */
using System;
using System.Windows.Forms;
using ComponentOwl.Activator;

namespace ComponentOwl.Activator.Program
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
