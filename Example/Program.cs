/*
 * Opens an 800 by 600 window filled by a thumbnail browser. The browser shows the folder named by
 * the first command-line argument, or the current folder when no argument is given.
 */
using System;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser.Example
{
    /// <summary>Shows the images of the folder given on the command line.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "Thumbnails", Width = 800, Height = 600 };
            var browser = new BetterThumbnailBrowser { Dock = DockStyle.Fill };
            form.Controls.Add(browser);
            browser.Path = args.Length > 0 ? args[0] : Environment.CurrentDirectory;
            Application.Run(form);
        }
    }
}
