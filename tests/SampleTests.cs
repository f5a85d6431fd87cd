/*
 * Runs the sample form on a temporary folder of twelve generated PNG files plus one text file. It
 * checks the sample browser's items, drawing, tooltips and loading order. WithSample builds the
 * form, records ItemLoaded events and waits for a loading that succeeded before passing on the
 * form, browser and recorded events. Field reads non-public fields by reflection where the tests
 * need internal state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ComponentOwl.BetterThumbnailBrowser;
using ComponentOwl.BetterThumbnailBrowser.Samples.VB;
using Xunit;

public class SampleTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "sample-" + Guid.NewGuid().ToString("N"));

    public SampleTests()
    {
        // The two-digit names keep alphabetical and numeric order the same; the text file must not
        // become an item, since twelve items are expected.
        Directory.CreateDirectory(folder);
        for (int i = 0; i < 12; i++)
            using (var bitmap = new Bitmap(60 + i, 40))
                bitmap.Save(Path.Combine(folder, "image" + i.ToString("00") + ".png"), ImageFormat.Png);
        File.WriteAllText(Path.Combine(folder, "readme.txt"), "not an image");
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    private static T Field<T>(object target, Type type, string name)
    {
        // GetField here sees only fields declared on the given type, since private fields of base
        // classes are not returned, so callers pass the declaring type.
        return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static void WithSample(string folder, Action<Form, BetterThumbnailBrowser, List<ItemLoadedEventArgs>> body)
    {
        Ui.Run(() =>
        {
            using (Form form = Program.CreateForm(folder))
            {
                // The sample form is expected to hold the browser as its first control.
                var browser = (BetterThumbnailBrowser)form.Controls[0];
                var loaded = new List<ItemLoadedEventArgs>();
                var finished = new List<LoadingFinishReason>();
                browser.ItemLoaded += (sender, e) => loaded.Add(e);
                browser.LoadingFinished += (sender, e) => finished.Add(e.Reason);
                // A 300-pixel height is meant to leave some items out of view, which C2 asserts
                // before relying on it.
                form.Height = 300;
                form.Show();
                // The body starts only after a loading has finished with Succeeded; Until fails
                // the test if that takes more than twenty seconds.
                ThumbnailBrowserTests.Until(() => finished.Contains(LoadingFinishReason.Succeeded));
                body(form, browser, loaded);
            }
        });
    }

    [Fact]
    public void C1_SampleDrawsItemsWithBorderStarsAndTooltips()
    {
        WithSample(folder, (form, browser, loaded) =>
        {
            Assert.Equal(12, browser.Items.Count);
            var item = (OverviewSampleThumbnailBrowserItem)browser.Items[1];
            Assert.Null(item.Tag);
            Assert.NotNull(item.Image);
            // The second file is expected to get rating 20, its file's last write time as date,
            // and a tooltip listing title, rating and time in that layout.
            Assert.Equal(20, item.Rating);
            Assert.Equal(File.GetLastWriteTime(Path.Combine(folder, "image01.png")), item.Date);
            Assert.StartsWith("Title:  image01.png" + Environment.NewLine + "Rating:  20 %" + Environment.NewLine + "Time:  ", item.ToolTips[0].Text);

            Rectangle frame = Rectangle.Empty;
            BetterListViewDrawItemEventArgs drawn = null;
            using (var bitmap = new Bitmap(browser.Width, browser.Height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // Scans row y = 60 from the left for the first point whose hit test lands on the
                // first item, so the mouse moves below need no fixed coordinates; First throws if
                // no such point exists.
                Point inside = Enumerable.Range(0, browser.Width).Select(x => new Point(x, 60))
                                         .First(p => ReferenceEquals(browser.HitTest(p).ItemDisplay, browser.Items[0]));
                // The first move must leave the first item in the sample's itemDraw field. After a
                // second move three pixels further, the tooltip window inside the base control's
                // ToolTip must be visible and show that item's text.
                Ui.Call(browser, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, inside.X, inside.Y, 0));
                Assert.Same(browser.Items[0], Field<BetterListViewItem>(browser, typeof(OverviewSampleThumbnailBrowser), "itemDraw"));
                Ui.Call(browser, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, inside.X + 3, inside.Y, 0));
                Ui.Pump(100);
                var tip = Field<Control>(Field<ToolTip>(browser, typeof(BetterListView), "toolTip"), typeof(ToolTip), "tooltip_window");
                Assert.True(tip.Visible);
                Assert.Equal(((OverviewSampleThumbnailBrowserItem)browser.Items[0]).ToolTips[0].Text, tip.Text);

                // These bounds put the image frame at (10,10) with size 128. The pixel at x = 8,
                // two left of the frame, must have the default border colour, so the border is
                // drawn outside the frame.
                var bounds = new BetterListViewItemBounds(new Rectangle(0, 0, 200, 200), new BetterListViewSubItemBounds(new Rectangle(10, 10, 128, 128), new Rectangle(0, 150, 200, 20)));
                drawn = new BetterListViewDrawItemEventArgs(graphics, item, bounds, false);
                Ui.Call(browser, "OnDrawItem", drawn);
                Assert.True(drawn.DrawImageBorder);
                Assert.Equal(Painter.DefaultBorderColor.ToArgb(), bitmap.GetPixel(10 - 2, 70).ToArgb());

                // With a bitmap in Tag and the fourth argument true, the sample must switch the
                // image border off.
                item.Tag = new Bitmap(1, 1);
                drawn = new BetterListViewDrawItemEventArgs(graphics, item, bounds, true);
                Ui.Call(browser, "OnDrawItem", drawn);
                Assert.False(drawn.DrawImageBorder);
            }
        });
    }

    [Fact]
    public void C2_LoadingFollowsTheSampleComparer()
    {
        WithSample(folder, (form, browser, loaded) =>
        {
            // Some items must be out of view; otherwise the reordering checked below could not
            // show.
            Assert.True(browser.VisibleItems.Count < browser.Items.Count);
            // On the first loading, items are expected to load in list order.
            Assert.Equal(browser.Items.Select(item => item.Text), loaded.Select(e => e.Item.Text));

            // A delta of -120 * 20 is twenty standard wheel notches downward, enough that the
            // first item must leave the view.
            Ui.Call(browser, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 10, 10, -120 * 20));
            Ui.Pump();
            int[] visible = browser.VisibleItems.Select(item => item.Index).ToArray();
            Assert.DoesNotContain(0, visible);
            loaded.Clear();
            var finished = false;
            // The flag is set only on a Succeeded finish, so a cancelled loading during the
            // restart does not end the wait.
            browser.LoadingFinished += (sender, e) => finished |= e.Reason == LoadingFinishReason.Succeeded;
            browser.RestartLoading(LoadingRestartOptions.CanStartLoading);
            ThumbnailBrowserTests.Until(() => finished);
            // Visible items come first by index, then the hidden ones by index. For example, with
            // 4 to 7 visible the expected order is 4, 5, 6, 7, 0, 1, 2, 3, 8, 9, 10, 11.
            int[] expected = visible.OrderBy(i => i).Concat(Enumerable.Range(0, 12).Except(visible)).ToArray();
            Assert.Equal(expected, loaded.Select(e => e.Item.Index));
        });
    }
}
