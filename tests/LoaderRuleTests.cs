/*
 * Tests the browser's loading machinery through small subclasses. Job exposes the worker's
 * cancellation check, and CountingProvider counts how often a custom provider applies its data.
 * RecordingProvider, borrowed from ThumbnailBrowserTests, covers image batches. The tests cover
 * the worker's result states and cancel rules, two sizing helpers, and that work queued by
 * LoadItem is applied once by LoadItems.
 */
using System;
using System.Drawing;
using System.Threading;
using ComponentOwl.BetterThumbnailBrowser;
using Xunit;

public class LoaderRuleTests
{
    private sealed class Job : WorkerBase
    {
        /// <summary>
        /// Replaced before each Execute or Start, so one job instance runs every scenario of the
        /// test.
        /// </summary>
        public Action Work;

        protected override void DoWork()
        {
            Work();
        }

        /// <summary>
        /// Makes the protected CheckCancelled callable from the work delegates.
        /// </summary>
        public bool Cancelled()
        {
            return CheckCancelled();
        }
    }

    private sealed class Context : LoadContext
    {
    }

    private sealed class CountingProvider : CustomLoadingProvider
    {
        public int Applied;

        public CountingProvider(BetterThumbnailBrowser browser) : base(browser)
        {
        }

        /// <summary>
        /// Produces no data; only the LoadItemSync calls are counted.
        /// </summary>
        protected override void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out ILoadingProviderData data)
        {
            data = null;
        }

        protected override void LoadItemSync(BetterThumbnailBrowserItem item, ILoadingProviderData data)
        {
            Applied++;
        }
    }

    [Fact]
    public void WorkerReportsFaultCompletionAndCancel()
    {
        var job = new Job();
        ProgressEventArgs completed = null;
        job.Completed += (sender, e) => completed = e;

        // A throwing body must give a Faulted result that carries the exception, and Completed
        // must pass that same result object.
        job.Work = () => { throw new InvalidOperationException("broken"); };
        JobResult result = job.Execute(new Context());
        Assert.Equal(JobStatus.Faulted, result.Status);
        Assert.IsType<InvalidOperationException>(result.Exception);
        Assert.Same(result, completed.Result);

        job.Work = () => { };
        Assert.Equal(JobStatus.Completed, job.Execute(new Context()).Status);

        // A CancelQuery handler answering true must make CheckCancelled report cancellation and
        // the run end as Cancelled; the handler stays attached for the rest of the test.
        job.CancelQuery += () => true;
        job.Work = () => Assert.True(job.Cancelled());
        Assert.Equal(JobStatus.Cancelled, job.Execute(new Context()).Status);

        var started = new ManualResetEvent(false);
        // The event holds Cancel back until the body has started. IsBusy is read right after
        // Cancel, so Cancel is expected to return only once the run has ended and Completed has
        // reported Cancelled.
        job.Work = () => { started.Set(); while (!job.Cancelled()) Thread.Sleep(5); };
        job.Start(new Context());
        started.WaitOne();
        job.Cancel();
        Assert.False(job.IsBusy);
        Assert.Equal(JobStatus.Cancelled, completed.Result.Status);

        // With AllowCancel off, Cancel must throw JobException.
        job.AllowCancel = false;
        Assert.Throws<JobException>(() => job.Cancel());
    }

    [Fact]
    public void CompareSizesAndToIsotropicSize()
    {
        // In the first case the widths are equal and the heights differ, yet 0 is expected. The
        // wider 1000x300 gives 1, and the narrower and shorter 100x300 gives -1.
        Assert.Equal(0, ImageLoadingProvider.CompareSizes(new Size(800, 600), new Size(800, 400)));
        Assert.Equal(1, ImageLoadingProvider.CompareSizes(new Size(1000, 300), new Size(800, 400)));
        Assert.Equal(-1, ImageLoadingProvider.CompareSizes(new Size(100, 300), new Size(800, 400)));
        // The 4:3 ratio is kept. For 4000x3000 the scale is 200/4000 = 0.05, giving 200x150; for
        // 400x200 it is 128/400 = 0.32, giving 128x64.
        Assert.Equal(new Size(200, 150), Painter.ToIsotropicSize(new Size(4000, 3000), new Size(200, 200), false, false));
        Assert.Equal(new Size(128, 64), Painter.ToIsotropicSize(new Size(400, 200), new Size(128, 128), false, false));
        // With the third argument false a 50x50 image that already fits stays 50x50; with it true
        // the same image is expected to grow to 128x128.
        Assert.Equal(new Size(50, 50), Painter.ToIsotropicSize(new Size(50, 50), new Size(128, 128), false, false));
        Assert.Equal(new Size(128, 128), Painter.ToIsotropicSize(new Size(50, 50), new Size(128, 128), true, false));
    }

    [Fact]
    public void StoredBatchesAreAppliedOnce()
    {
        var browser = new BetterThumbnailBrowser();
        var provider = new ThumbnailBrowserTests.RecordingProvider(browser);
        var item = new BetterThumbnailBrowserItem("one");
        // Two LoadItem calls with the third argument false apply nothing yet. LoadItems then
        // applies both, and the later 20x20 image is the one left on the item. A second LoadItems
        // finds nothing more to apply.
        provider.LoadItem(item, new Size(10, 10), false);
        provider.LoadItem(item, new Size(20, 20), false);
        Assert.Equal(0, provider.Applied);
        provider.LoadItems();
        Assert.Equal(2, provider.Applied);
        Assert.Equal(new Size(20, 20), item.Image.Size);
        provider.LoadItems();
        Assert.Equal(2, provider.Applied);
        // An empty target size must be refused with ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => provider.LoadItem(item, Size.Empty, true));

        // The custom provider keeps the same rule: one queued item and two LoadItems calls give
        // one application.
        var custom = new CountingProvider(browser);
        custom.LoadItem(item, new Size(10, 10), false);
        custom.LoadItems();
        custom.LoadItems();
        Assert.Equal(1, custom.Applied);
        browser.Dispose();
    }
}
