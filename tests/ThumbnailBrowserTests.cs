/*
 * Tests the thumbnail browser control on a temporary folder with three generated images of
 * different sizes and formats plus a text file. Host places a browser on a shown form and records
 * every LoadingFinished and ItemLoaded event. Waits go through Until, which keeps the message loop
 * running while polling. RecordingProvider and DescendingText let tests observe and steer the
 * order in which items load; LoaderRuleTests reuses RecordingProvider. The tests cover listing and
 * name formatting, fitting, failed and stopped loads, zoom steps, per-view sizes, data binding,
 * drawing and the activation dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;

public class ThumbnailBrowserTests : IDisposable
{
    /// <summary>
    /// Unique per test instance; Dispose removes it together with anything a test adds, such as
    /// broken.jpg.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "thumbs-" + Guid.NewGuid().ToString("N"));

    public ThumbnailBrowserTests()
    {
        Directory.CreateDirectory(folder);
        // With the default 128x128 thumbnails, B2 expects 400x200 to fit to 128x64 and 50x50 to
        // stay unscaled.
        Save("wide.jpg", 400, 200, ImageFormat.Jpeg);
        Save("tall.png", 100, 300, ImageFormat.Png);
        Save("small.gif", 50, 50, ImageFormat.Gif);
        // Not an image, so B1 expects it to be left out of the items.
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "not an image");
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    internal void Save(string name, int width, int height, ImageFormat format)
    {
        // The graphics is disposed before Save, so the solid fill is complete in the saved file.
        using (var bitmap = new Bitmap(width, height))
        {
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(Color.SteelBlue);
            bitmap.Save(Path.Combine(folder, name), format);
        }
    }

    /// <summary>A shown form holding a browser, and the reasons of the loadings it finished.</summary>
    internal sealed class Host : IDisposable
    {
        /// <summary>
        /// A fixed 640x480 form filled by the browser gives the drawing and hit-test checks a known
        /// area.
        /// </summary>
        public readonly Form Form = new Form { Width = 640, Height = 480 };
        public readonly BetterThumbnailBrowser Browser;
        public readonly List<LoadingFinishedEventArgs> Finished = new List<LoadingFinishedEventArgs>();
        public readonly List<ItemLoadedEventArgs> Loaded = new List<ItemLoadedEventArgs>();

        /// <summary>
        /// An existing browser may be passed in, otherwise a new one is made. Both handlers are
        /// attached before the form is shown, so no event raised while showing is missed.
        /// </summary>
        public Host(BetterThumbnailBrowser browser = null)
        {
            Browser = browser ?? new BetterThumbnailBrowser();
            Browser.Dock = DockStyle.Fill;
            Browser.LoadingFinished += (sender, e) => Finished.Add(e);
            Browser.ItemLoaded += (sender, e) => Loaded.Add(e);
            Form.Controls.Add(Browser);
            Form.Show();
            Ui.Pump();
        }

        /// <summary>Sets the path and waits until a loading has finished other than by cancelling.</summary>
        public LoadingFinishedEventArgs Load(string path)
        {
            // Clearing first means only events from this loading count. Cancelled entries recorded
            // on the way are skipped by WaitFinished.
            Finished.Clear();
            Browser.Path = path;
            return WaitFinished();
        }

        public LoadingFinishedEventArgs WaitFinished()
        {
            Until(() => Finished.Any(e => e.Reason != LoadingFinishReason.Cancelled));
            // Returns the latest recorded event, not necessarily the one that met the condition.
            return Finished.Last();
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }

    /// <summary>
    /// Polls on the calling thread, with Application.DoEvents between checks so that window
    /// messages queued for this thread are handled while waiting. After twenty seconds the failing
    /// Assert.True ends the test.
    /// </summary>
    internal static void Until(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(20);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Ui.Pump();
    }

    private static string[] Texts(BetterThumbnailBrowser browser)
    {
        // Sorted, so the assertions do not depend on the order in which the browser lists files.
        return browser.Items.Select(item => item.Text).OrderBy(text => text).ToArray();
    }

    private static BetterThumbnailBrowserItem Item(BetterThumbnailBrowser browser, string text)
    {
        // First throws if no item has this text; the cast expects each item to be of the browser's
        // item type.
        return (BetterThumbnailBrowserItem)browser.Items.First(item => item.Text == text);
    }

    [Fact]
    public void B1_PathListsTheImagesAndFormatsTheirNames()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                // Only the three images are expected, with their extensions shown, and Path must
                // be the full file path.
                host.Load(folder);
                Assert.Equal(new[] { "small.gif", "tall.png", "wide.jpg" }, Texts(host.Browser));
                Assert.All(host.Browser.Items, item => Assert.IsType<BetterThumbnailBrowserItem>(item));
                Assert.Equal(Path.Combine(folder, "wide.jpg"), Item(host.Browser, "wide.jpg").Path);
            }
            // A second folder holds Wide.JPG in mixed case, to check that extension matching
            // ignores case and that the format options change item texts.
            string other = folder + "-2";
            Directory.CreateDirectory(other);
            File.Copy(Path.Combine(folder, "wide.jpg"), Path.Combine(other, "Wide.JPG"));
            File.Copy(Path.Combine(folder, "tall.png"), Path.Combine(other, "tall.png"));
            try
            {
                using (var host = new Host())
                {
                    host.Browser.FilenameFormatOptions = FilenameFormatOptions.UpperCase;
                    host.Browser.SupportedExtensions = "jpg";
                    host.Load(other);
                    // With UpperCase and no ShowExtension, Wide.JPG becomes WIDE; tall.png is left
                    // out because only jpg is supported.
                    Assert.Equal(new[] { "WIDE" }, Texts(host.Browser));
                    host.Browser.FilenameFormatOptions = FilenameFormatOptions.ShowExtension | FilenameFormatOptions.LowerCase;
                    // The list may mix dotted and bare entries of any case, separated by
                    // semicolons. Loading the first folder in between makes the last Load a change
                    // of path, and both files must then show in lower case with their extensions.
                    host.Browser.SupportedExtensions = ".png;.JPG";
                    host.Load(folder);
                    host.Load(other);
                    Assert.Equal(new[] { "tall.png", "wide.jpg" }, Texts(host.Browser));
                }
            }
            finally
            {
                Directory.Delete(other, true);
            }
        });
    }

    [Fact]
    public void B2_LoadingFitsImagesReportsEachItemAndFinishes()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                LoadingFinishedEventArgs finished = host.Load(folder);
                Assert.Equal(LoadingFinishReason.Succeeded, finished.Reason);
                Assert.Null(finished.Exception);
                // 128x128 is expected as the default thumbnail size.
                Assert.Equal(new Size(128, 128), host.Browser.ThumbnailSize);
                BetterThumbnailBrowserItem wide = Item(host.Browser, "wide.jpg");
                // Fitting 400x200 into 128x128 gives a scale of 128/400 = 0.32 and a height of 200
                // * 0.32 = 64. MaximumImageSize keeps the source size.
                Assert.Equal(new Size(128, 64), wide.Image.Size);
                Assert.Equal(new Size(400, 200), wide.MaximumImageSize);
                // 50x50 already fits and must not be enlarged.
                Assert.Equal(new Size(50, 50), Item(host.Browser, "small.gif").Image.Size);
                Assert.Equal(3, host.Loaded.Count);
                // Each item is reported once, in a single pass, with ItemOrder values 0 to 2 in
                // some order.
                Assert.All(host.Loaded, e => Assert.Equal(1, e.PassCount));
                Assert.Equal(new[] { 0, 1, 2 }, host.Loaded.Select(e => e.ItemOrder).OrderBy(i => i));

                // Written before the host is disposed, so the next host lists a fourth file whose
                // name ends in .jpg but whose bytes are not a valid image.
                File.WriteAllBytes(Path.Combine(folder, "broken.jpg"), new byte[] { 0xFF, 0xD8, 1, 2, 3 });
            }
            using (var host = new Host())
            {
                // A file that is not an image is left blank, and closed again; the others still load.
                Assert.Equal(LoadingFinishReason.Succeeded, host.Load(folder).Reason);
                Assert.Null(Item(host.Browser, "broken.jpg").Image);
                Assert.Equal(new Size(50, 50), Item(host.Browser, "small.gif").Image.Size);
                // Opening with FileShare.None throws while any other handle to the file is open,
                // so this line fails if the browser kept the broken file open.
                new FileStream(Path.Combine(folder, "broken.jpg"), FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            }
        });
    }

    [Fact]
    public void B2_StopLoadingMidwayCancels()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                // A 300 ms delay per item keeps the loading running long enough to stop it part
                // way.
                var provider = new RecordingProvider(host.Browser) { Delay = 300 };
                host.Browser.LoadingProviders = new LoadingProvider[] { provider };
                host.Browser.Path = folder;
                // Waits until at least one item has loaded, so StopLoading interrupts a loading
                // already in progress.
                Until(() => provider.Loaded.Count > 0);
                host.Finished.Clear();
                host.Browser.StopLoading();
                // StopLoading must raise exactly one Cancelled finish before it returns and leave
                // at least one of the three items unloaded.
                Assert.Equal(LoadingFinishReason.Cancelled, host.Finished.Single().Reason);
                Assert.True(provider.Loaded.Count < 3);
            }
        });
    }

    [Fact]
    public void B3_ZoomStepsThroughTheWheelSizesAndReloadsLarger()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                host.Load(folder);
                var changes = new List<ThumbnailSizeChangedEventArgs>();
                host.Browser.ThumbnailSizeChanged += (sender, e) => changes.Add(e);
                host.Finished.Clear();
                // ZoomIn must move from 128 to 160 and raise one ThumbnailSizeChanged with both
                // sizes. It must also start a reload that fits wide.jpg to 160x80, which is
                // 400x200 scaled by 0.4.
                Assert.True(host.Browser.ZoomIn());
                Assert.Equal(new Size(160, 160), host.Browser.ThumbnailSize);
                Assert.Equal(new Size(128, 128), changes.Single().CurrentSize);
                Assert.Equal(new Size(160, 160), changes.Single().NewSize);
                Assert.Equal(LoadingFinishReason.Succeeded, host.WaitFinished().Reason);
                Assert.Equal(new Size(160, 80), Item(host.Browser, "wide.jpg").Image.Size);

                // From 70, which is not one of the wheel sizes, ZoomIn must give 96 and ZoomOut
                // 32. At 32 and at 512 no further step exists in that direction, so ZoomOut and
                // ZoomIn report false.
                host.Browser.ThumbnailSize = new Size(70, 70);
                Assert.True(host.Browser.ZoomIn());
                Assert.Equal(new Size(96, 96), host.Browser.ThumbnailSize);
                host.Browser.ThumbnailSize = new Size(70, 70);
                Assert.True(host.Browser.ZoomOut());
                Assert.Equal(new Size(32, 32), host.Browser.ThumbnailSize);
                Assert.False(host.Browser.ZoomOut());
                host.Browser.ThumbnailSize = new Size(512, 512);
                Assert.False(host.Browser.ZoomIn());
                // With no wheel sizes, zooming must fail, and a size with a zero side must be
                // rejected by the setter.
                host.Browser.ThumbnailSizesMouseWheel = null;
                Assert.False(host.Browser.ZoomIn());
                Assert.Throws<ArgumentException>(() => host.Browser.ThumbnailSizesMouseWheel = new[] { new Size(10, 0) });
            }
        });
    }

    [Fact]
    public void B4_SizesAndSpacingPerViewAndViewSwitching()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                BetterThumbnailBrowser browser = host.Browser;
                Assert.Equal(BetterListViewView.Thumbnails, browser.View);
                // Sizes are kept per view. Setting LargeIcon leaves Thumbnails at 128x128, and a
                // rejected Tile size leaves Tile at its 128x128.
                browser.SetThumbnailSize(BetterListViewView.LargeIcon, new Size(50, 40));
                Assert.Equal(new Size(50, 40), browser.GetThumbnailSize(BetterListViewView.LargeIcon));
                Assert.Equal(new Size(128, 128), browser.GetThumbnailSize(BetterListViewView.Thumbnails));
                Assert.Throws<ArgumentOutOfRangeException>(() => browser.SetThumbnailSize(BetterListViewView.Tile, new Size(0, 10)));
                Assert.Equal(new Size(128, 128), browser.GetThumbnailSize(BetterListViewView.Tile));
                browser.SetThumbnailSpacing(BetterListViewView.Tile, new Size(6, 8));
                Assert.Equal(new Size(6, 8), browser.GetThumbnailSpacing(BetterListViewView.Tile));
                // An empty spacing must be rejected.
                Assert.Throws<ArgumentOutOfRangeException>(() => browser.ThumbnailSpacing = Size.Empty);

                host.Load(folder);
                // Switching to Details must give 32x32 thumbnails. Switching back to Thumbnails
                // must start a new loading that succeeds.
                browser.View = BetterListViewView.Details;
                Assert.Equal(new Size(32, 32), browser.ThumbnailSize);
                host.Finished.Clear();
                browser.View = BetterListViewView.Thumbnails;
                Assert.Equal(LoadingFinishReason.Succeeded, host.WaitFinished().Reason);
                // An undefined view value must throw ApplicationException.
                Assert.Throws<ApplicationException>(() => browser.GetThumbnailSize((BetterListViewView)99));
            }
        });
    }

    /// <summary>A provider that records the order it loads items in; its images are blank.</summary>
    internal sealed class RecordingProvider : ImageLoadingProvider
    {
        /// <summary>
        /// Appended under a lock on the list itself, in the order LoadItemAsync runs for the items.
        /// </summary>
        public readonly List<string> Loaded = new List<string>();
        /// <summary>
        /// Counted in LoadItemSync, so tests can compare applied results with recorded loads.
        /// </summary>
        public int Applied;
        /// <summary>
        /// Milliseconds slept before each load, so a test can stop, restart or close while a
        /// loading is still running.
        /// </summary>
        public int Delay;

        public RecordingProvider(BetterThumbnailBrowser browser) : base(browser)
        {
        }

        protected override void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out Image image, out Size maximumImageSize, out ILoadingProviderData data)
        {
            Thread.Sleep(Delay);
            lock (Loaded)
                Loaded.Add(item.Text);
            // The image has exactly the target size and is also reported as the maximum size, so
            // tests can read the requested size back from item.Image.Size.
            image = new Bitmap(targetImageSize.Width, targetImageSize.Height);
            maximumImageSize = targetImageSize;
            data = null;
        }

        protected override void LoadItemSync(BetterThumbnailBrowserItem item, Image image, Size maximumImageSize, ILoadingProviderData data)
        {
            Applied++;
            // Calling the base still puts the image on the item, which LoaderRuleTests checks
            // through item.Image.
            base.LoadItemSync(item, image, maximumImageSize, data);
        }
    }

    internal sealed class DescendingText : IComparer<BetterThumbnailBrowserItem>
    {
        public int Compare(BetterThumbnailBrowserItem x, BetterThumbnailBrowserItem y)
        {
            // The arguments are swapped to give descending ordinal order, so wide.jpg comes before
            // tall.png, which comes before small.gif.
            return string.CompareOrdinal(y.Text, x.Text);
        }
    }

    [Fact]
    public void B5_ProviderLoadsInComparerOrderRestartsAndStopsWhenTheFormCloses()
    {
        Ui.Run(() =>
        {
            // Not in a using, because the test closes the form itself and disposes the host only
            // at the end.
            var host = new Host();
            // The comparer must make the provider load in descending text order, and each of the
            // three loads must be applied.
            var provider = new RecordingProvider(host.Browser) { ItemComparer = new DescendingText() };
            host.Browser.LoadingProviders = new LoadingProvider[] { provider };
            Assert.Equal(LoadingFinishReason.Succeeded, host.Load(folder).Reason);
            Assert.Equal(new[] { "wide.jpg", "tall.png", "small.gif" }, provider.Loaded);
            Assert.Equal(3, provider.Applied);

            host.Finished.Clear();
            // A restart with CanStartLoading must load all three again, bringing the record to six
            // entries.
            host.Browser.RestartLoading(LoadingRestartOptions.CanStartLoading);
            Assert.Equal(LoadingFinishReason.Succeeded, host.WaitFinished().Reason);
            Assert.Equal(6, provider.Loaded.Count);

            // With the delay, this restart is still running when the form closes. Closing must
            // raise a Cancelled finish, and the record must not grow during the following 700 ms.
            provider.Delay = 300;
            host.Browser.RestartLoading(LoadingRestartOptions.CanStartLoading);
            Until(() => provider.Loaded.Count > 6);
            host.Finished.Clear();
            host.Form.Close();
            Assert.Equal(LoadingFinishReason.Cancelled, host.Finished.Last().Reason);
            int loaded = provider.Loaded.Count;
            Thread.Sleep(700);
            Assert.Equal(loaded, provider.Loaded.Count);
            host.Dispose();
        });
    }

    private sealed class Row
    {
        public string Name { get; set; }
        public int Rating { get; set; }
    }

    [Fact]
    public void B6_DataSourceRowsBecomeThumbnailItems()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                // Each row becomes an item whose text comes from Name, while sub-item 1 shows
                // Rating as text, as the checks on the second row expect.
                host.Browser.DataSource = new List<Row> { new Row { Name = "first", Rating = 3 }, new Row { Name = "second", Rating = 5 } };
                Assert.Equal(2, host.Browser.Items.Count);
                var item = Assert.IsType<BetterThumbnailBrowserItem>(host.Browser.Items[1]);
                Assert.Equal("second", item.Text);
                Assert.Equal("5", item.SubItems[1].Text);
            }
        });
    }

    private static Bitmap Render(BetterThumbnailBrowser browser)
    {
        // The returned bitmap belongs to the caller, which disposes it in a using.
        var bitmap = new Bitmap(browser.Width, browser.Height);
        using (Graphics graphics = Graphics.FromImage(bitmap))
            Ui.Call(browser, "OnPaint", new PaintEventArgs(graphics, new Rectangle(Point.Empty, browser.Size)));
        return bitmap;
    }

    [Fact]
    public void B7_AppearancePropertiesShowInTheDrawing()
    {
        Ui.Run(() =>
        {
            using (var host = new Host())
            {
                BetterThumbnailBrowser browser = host.Browser;
                host.Load(folder);
                // With a red 3-pixel border and no padding, the pixel one in from the left of the
                // item's hit-test frame and a third of the way down must be red.
                browser.ThumbnailImageBorderColor = Color.Red;
                browser.ThumbnailImageBorderThickness = 3;
                browser.ThumbnailImagePadding = new Padding(0);
                Rectangle first = Bounds(browser, 0);
                using (Bitmap bitmap = Render(browser))
                    Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(first.Left + 1, first.Top + first.Height / 3).ToArgb());
                // With border type None the same pixel must no longer be red.
                browser.ThumbnailImageBorderType = ImageBorderType.None;
                using (Bitmap bitmap = Render(browser))
                    Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(first.Left + 1, first.Top + first.Height / 3).ToArgb());

                // Outer padding must put the first item at x = 4, centering must push it further
                // right, and four text lines must make it taller than the first measurement.
                browser.ThumbnailOuterPadding = new Size(4, 4);
                Assert.Equal(4, Bounds(browser, 0).Left);
                browser.CenterThumbnails = true;
                Assert.True(Bounds(browser, 0).Left > 4);
                browser.ThumbnailTextLines = 4;
                Assert.True(Bounds(browser, 0).Height > first.Height);
            }
        });
    }

    /// <summary>The image frame of an item, found by hit-testing the client area.</summary>
    private static Rectangle Bounds(BetterThumbnailBrowser browser, int index)
    {
        BetterListViewItem item = browser.Items[index];
        Rectangle found = Rectangle.Empty;
        // Scans rows from the top for the first pixel that hits the item, then walks right and
        // down while hits continue. For example, a first hit at (4,4) with hits up to x = 131 and
        // y = 190 gives a rectangle 128 wide and 187 high. The rectangle stays empty when no pixel
        // hits the item.
        for (int y = 0; y < browser.Height && found.IsEmpty; y++)
            for (int x = 0; x < browser.Width; x++)
                if (ReferenceEquals(browser.HitTest(new Point(x, y)).ItemDisplay, item))
                {
                    int right = x, bottom = y;
                    while (ReferenceEquals(browser.HitTest(new Point(right + 1, y)).ItemDisplay, item)) right++;
                    while (ReferenceEquals(browser.HitTest(new Point(x, bottom + 1)).ItemDisplay, item)) bottom++;
                    found = Rectangle.FromLTRB(x, y, right + 1, bottom + 1);
                    break;
                }
        return found;
    }

    [Fact]
    public void B8_ShowOfflineActivationDialogOpensTheActivationDialog()
    {
        Ui.Run(() =>
        {
            string opened = null;
            // A Windows Forms timer raises Tick on the thread that created it whenever that thread
            // processes messages, so it can find and close the activation form opened by the call
            // below.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                    if (form is ComponentOwl.Activator.MainForm)
                    {
                        opened = form.Text;
                        form.Close();
                        return;
                    }
            };
            timer.Start();
            Ui.AnswerMessageBoxes(BetterThumbnailBrowser.ShowOfflineActivationDialog);
            timer.Stop();
            // The title must be the activation name followed by the TitleSuffix resource.
            Assert.Equal(Launcher.Activation.Name + ComponentOwl.Activator.Properties.Resources.TitleSuffix, opened);
        });
    }
}
