/*
 * Builds a window whose browser lists the folder's files that have a supported extension, sorted
 * by name with case ignored. Each file gets its position as its order and a rating that cycles 0,
 * 20, 40, 60, 80, 100. The first loading provider then orders its work through the sample
 * comparer, and loading starts only once the window is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ComponentOwl.BetterThumbnailBrowser.Samples.VB
{
    /// <summary>Shows the images of the folder given on the command line with their ratings.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(CreateForm(args.Length > 0 ? args[0] : Environment.CurrentDirectory));
        }

        internal static Form CreateForm(string folder)
        {
            var form = new Form { Text = "Overview sample", Width = 800, Height = 600 };
            var browser = new OverviewSampleThumbnailBrowser { Dock = DockStyle.Fill };
            form.Controls.Add(browser);
            // Supported extensions are turned to upper case with the dots removed, so ".jpg"
            // becomes "JPG" to match the file extensions checked below.
            var extensions = new List<string>(browser.SupportedExtensions.ToUpperInvariant().Replace(".", string.Empty).Split(BetterThumbnailBrowser.ExtensionsSeparator));
            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            var items = new List<BetterListViewItem>();
            foreach (string file in files)
            {
                // A file without an extension yields an empty string, so it is skipped unless the
                // list holds an empty entry.
                if (!extensions.Contains(Path.GetExtension(file).TrimStart('.').ToUpperInvariant()))
                    continue;
                int order = items.Count;
                // order % 6 * 20 gives the rating: the fourth listed file (order 3) gets 60, and
                // the seventh (order 6) wraps back to 0.
                items.Add(new OverviewSampleThumbnailBrowserItem(null, Path.GetFileNameWithoutExtension(file), Path.GetFileName(file), order, order % 6 * 20, File.GetLastWriteTime(file)) { Path = file });
            }
            browser.Items.AddRange(items);
            browser.LoadingProviders[0].ItemComparer = new OverviewSampleItemComparer(browser);
            // Loading starts from Shown, after the items and the comparer are in place.
            form.Shown += delegate { browser.StartLoading(); };
            return form;
        }
    }
}
