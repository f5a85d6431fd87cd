/*
 * Runs thumbnail loading for a browser control as a job, either on a worker thread or on the
 * caller's thread, and defines the event data the control reports around it. WorkerBase owns the
 * thread, the stop handshake and one shared progress object. ThumbnailLoader builds on it and
 * walks the items of a LoadingSnapshot pass by pass, one pass per LoadingProvider. Each provider
 * prepares an item's data on the calling thread, then either applies it through the control at
 * once or queues it until a timer tick or the end of the job flushes the queue onto the UI thread.
 * DoWork casts the context to LoadingSnapshot, so Start or Execute must be given one.
 */
#region -> using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ComponentOwl.BetterThumbnailBrowser;

#endregion

#region ItemLoadedEventArgs

namespace ComponentOwl.BetterThumbnailBrowser
{
  /// <summary>
  /// Represents the event arguments for an item that has been loaded.
  /// </summary>
  public sealed class ItemLoadedEventArgs : EventArgs
  {
    #region <- iv ->

    //The item.
    private BetterThumbnailBrowserItem m_Item;
    //The index of the current image pass.
    private int m_PassIndex;
    //The count of image passes.
    private int m_PassCount;
    //The order of the item in this pass.
    private int m_ItemOrder;
    //The count of items in the pass.
    private int m_ItemCount;

    #endregion

    #region <- pp ->

    /// <summary>
    /// The item.
    /// </summary>
    public BetterThumbnailBrowserItem Item
    {
      get { return m_Item; }
      set
      {
        if (value == null) throw new ArgumentNullException("value");

        m_Item = value;
      }
    }

    /// <summary>
    /// The index of the current image pass.
    /// </summary>
    public int PassIndex
    {
      get { return m_PassIndex; }
      set
      {
        if (value < 0) throw new ArgumentOutOfRangeException("value");

        m_PassIndex = value;
      }
    }

    /// <summary>
    /// The count of image passes.
    /// </summary>
    public int PassCount
    {
      get { return m_PassCount; }
      set
      {
        if (value < 1) throw new ArgumentOutOfRangeException("value");

        m_PassCount = value;
      }
    }

    /// <summary>
    /// The order of the item in the pass.
    /// </summary>
    public int ItemOrder
    {
      get { return m_ItemOrder; }
      set
      {
        if (value < 0) throw new ArgumentOutOfRangeException("value");

        m_ItemOrder = value;
      }
    }

    /// <summary>
    /// The count of items in the pass.
    /// </summary>
    public int ItemCount
    {
      get { return m_ItemCount; }
      set
      {
        if (value < 1) throw new ArgumentOutOfRangeException("value");

        m_ItemCount = value;
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemLoadedEventArgs"/> class.
    /// </summary>
    public ItemLoadedEventArgs(BetterThumbnailBrowserItem item, int passIndex, int passCount, int itemOrder, int itemCount)
    {
      // Assigning through the properties makes the constructor apply the same checks: a null item,
      // a negative pass index or order, or a pass or item count below one throws.
      Item = item;
      PassIndex = passIndex;
      PassCount = passCount;
      ItemOrder = itemOrder;
      ItemCount = itemCount;
    }
  }
}
#endregion
#region LoadingFinishedEventArgs

namespace ComponentOwl.BetterThumbnailBrowser
{
  /// <summary>
  /// Carries why loading ended. Only Reason is checked, so the last item and the exception may be
  /// null, and passing LoadingFinishReason.Undefined to the constructor throws
  /// ArgumentOutOfRangeException.
  /// </summary>
  public class LoadingFinishedEventArgs : EventArgs
  {
    #region <- iv ->

    //The last loaded item.
    private BetterThumbnailBrowserItem m_LastLoadedItem;
    //The reason why the loading has finished.
    private LoadingFinishReason m_Reason;
    //The exception that has halted the loading.
    private Exception m_Exception;

    #endregion

    #region <- pp ->

    /// <summary>
    /// Gets or sets the last loaded item.
    /// </summary>
    /// <remarks>
    /// This is usefull if you want to restart loading after the last loaded item.
    /// </remarks>
    public BetterThumbnailBrowserItem LastLoadedItem
    {
      get { return m_LastLoadedItem; }
      set { m_LastLoadedItem = value; }
    }

    /// <summary>
    /// Gets or sets the reason why the loading has finished.
    /// </summary>
    public LoadingFinishReason Reason
    {
      get { return m_Reason; }
      set
      {
        if (value == LoadingFinishReason.Undefined) throw new ArgumentOutOfRangeException("value");

        m_Reason = value;
      }
    }

    /// <summary>
    /// Gets or sets the exception that has halted the loading.
    /// </summary>
    public Exception Exception
    {
      get { return m_Exception; }
      set { m_Exception = value; }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="LoadingFinishedEventArgs"/> class.
    /// </summary>
    public LoadingFinishedEventArgs(BetterThumbnailBrowserItem lastLoadedItem, LoadingFinishReason reason, Exception exception)
    {
      LastLoadedItem = lastLoadedItem;
      Reason = reason;
      Exception = exception;
    }
  }
}
#endregion
#region ThumbnailSizeChangedEventArgs

namespace ComponentOwl.BetterThumbnailBrowser
{
  /// <summary>
  /// Carries an old and a new thumbnail size for a view. Zero sizes are accepted, but a negative
  /// width or height throws, including from the constructor. The view is not checked.
  /// </summary>
  public class ThumbnailSizeChangedEventArgs : EventArgs
  {
    #region <- iv ->

    //The view.
    private BetterListViewView m_View;
    //The current thumbnail size.
    private Size m_CurrentSize;
    //The new thumbnail size.
    private Size m_NewSize;

    #endregion

    #region <- pp ->

    /// <summary>
    /// Gets or sets the view.
    /// </summary>
    public BetterListViewView View
    {
      get { return m_View; }
      set { m_View = value; }
    }

    /// <summary>
    /// Gets or sets the current thumbnail size.
    /// </summary>
    public Size CurrentSize
    {
      get { return m_CurrentSize; }
      set
      {
        if (value.Width < 0 || value.Height < 0) throw new ArgumentOutOfRangeException("value");

        m_CurrentSize = value;
      }
    }

    /// <summary>
    /// Gets or sets the new thumbnail size.
    /// </summary>
    public Size NewSize
    {
      get { return m_NewSize; }
      set
      {
        if (value.Width < 0 || value.Height < 0) throw new ArgumentOutOfRangeException("value");

        m_NewSize = value;
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="ThumbnailSizeChangedEventArgs"/> class.
    /// </summary>
    public ThumbnailSizeChangedEventArgs(BetterListViewView view, Size currentSize, Size newSize)
    {
      View = view;
      CurrentSize = currentSize;
      NewSize = newSize;
    }
  }
}
#endregion
#region WorkerBase

/// <summary>
/// Runs DoWork either on the calling thread (Execute) or on a new thread (Start), and raises events
/// that all receive the same State object. Cancellation differs by mode: a threaded job sees the
/// stop event set by Stop, while a synchronous job polls the CancelQuery handlers. Both go through
/// CheckCancelled, which DoWork must call between units of work.
/// </summary>
internal abstract class WorkerBase
{
  /// <summary>
  /// Stop checks for the acknowledgement every 100 ms and gives up after 5000 ms in total, then
  /// allows another 5000 ms for the thread to end.
  /// </summary>
  private const int WaitIntervalMs = 100;
  private const int StopTimeoutMs = 5000;
  private CancelCheckHandler m_CancelQuery;
  private LoaderCallback m_ProgressChanged;
  private EventHandler m_Started;
  private LoaderCallback m_Completed;
  private bool m_IsCompleted;
  private bool m_AllowCancel = true;
  private bool m_IsSynchronous;
  /// <summary>
  /// Set by Stop to ask a threaded job to end; CheckCancelled answers by setting m_StoppedEvent,
  /// which is what Stop waits for.
  /// </summary>
  private readonly ManualResetEvent m_StopEvent = new ManualResetEvent(false);
  private readonly ManualResetEvent m_StoppedEvent = new ManualResetEvent(false);
  private bool m_IsBackground;
  /// <summary>
  /// True only while Cancel is stopping the thread, so the worker's own Finish records its result
  /// without raising Completed; Cancel then raises Completed itself with a Cancelled result.
  /// </summary>
  private bool m_IsCancelling;
  private Thread m_Thread;
  private ThreadPriority m_Priority = ThreadPriority.Normal;
  /// <summary>
  /// One instance for the worker's whole life: every run and every progress or completion callback
  /// uses it, so a handler must copy any value it wants to keep.
  /// </summary>
  private readonly ProgressEventArgs m_State = new ProgressEventArgs();

  public event CancelCheckHandler CancelQuery
  {
    // Synchronized accessors lock on the worker instance, so handlers can be added or removed from
    // any thread.
    [MethodImpl(MethodImplOptions.Synchronized)]
    add
    {
      m_CancelQuery += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove
    {
      m_CancelQuery -= value;
    }
  }

  public event LoaderCallback ProgressChanged
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add
    {
      m_ProgressChanged += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove
    {
      m_ProgressChanged -= value;
    }
  }

  public event EventHandler Started
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add
    {
      m_Started += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove
    {
      m_Started -= value;
    }
  }

  public event LoaderCallback Completed
  {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add
    {
      m_Completed += value;
    }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove
    {
      m_Completed -= value;
    }
  }

  public bool IsCompleted
  {
    get
    {
      return m_IsCompleted;
    }
  }

  public bool AllowCancel
  {
    get
    {
      return m_AllowCancel;
    }
    set
    {
      m_AllowCancel = value;
    }
  }

  public bool IsBusy
  {
    get
    {
      // Only a threaded run counts. Execute never sets m_Thread, so IsBusy stays false while a
      // synchronous run is in progress.
      return m_Thread != null && m_Thread.IsAlive;
    }
  }

  public bool IsSynchronous
  {
    get
    {
      return m_IsSynchronous;
    }
  }

  public bool IsBackground
  {
    get
    {
      return m_IsBackground;
    }
    set
    {
      m_IsBackground = value;
    }
  }

  public ThreadPriority WorkerPriority
  {
    get
    {
      return m_Priority;
    }
    set
    {
      m_Priority = value;
    }
  }

  protected ProgressEventArgs State
  {
    get
    {
      return m_State;
    }
  }

  protected WorkerBase()
    : this(new ProgressEventArgs())
  {
  }

  /// <summary>
  /// Lets a subclass supply its own progress object; null throws.
  /// </summary>
  protected WorkerBase(ProgressEventArgs resultData)
  {
    if (resultData == null) throw new ArgumentNullException("resultData");

    m_State = resultData;
  }

  /// <summary>
  /// Runs the job to its end on the calling thread and returns its result. A threaded run still in
  /// progress is cancelled first, which throws JobException when AllowCancel is false. Only
  /// CancelQuery handlers can end this run early, because CheckCancelled ignores the stop event in
  /// this mode.
  /// </summary>
  public JobResult Execute(LoadContext context)
  {
    if (m_Thread != null && m_Thread.IsAlive)
      Cancel();

    m_IsSynchronous = true;
    // Both events are cleared so that a stop left over from an earlier run does not end this one
    // at once.
    m_StopEvent.Reset();
    m_StoppedEvent.Reset();
    State.Context = context;
    State.Result = new JobResult(JobStatus.None);
    if (m_Started != null)
      m_Started(this, EventArgs.Empty);

    Run();

    return State.Result;
  }

  /// <summary>
  /// Starts the job on a new thread and returns at once. Started is raised on the caller's thread
  /// before the thread begins, and Completed is later raised on the worker thread.
  /// </summary>
  public void Start(LoadContext context)
  {
    if (m_Thread != null && m_Thread.IsAlive)
      Cancel();

    m_IsSynchronous = false;
    m_StopEvent.Reset();
    m_StoppedEvent.Reset();
    State.Result = new JobResult(JobStatus.None);
    State.Context = context;
    if (m_Started != null)
      m_Started(this, EventArgs.Empty);

    // A new thread is made for each run. IsBackground and WorkerPriority are read here, so
    // changing them affects only later runs.
    m_Thread = new Thread(Run);
    m_Thread.IsBackground = m_IsBackground;
    m_Thread.Priority = m_Priority;
    m_Thread.Start();
  }

  /// <summary>
  /// Stops a threaded run and then reports it as cancelled with an empty name, even when no thread
  /// was running, so each call raises Completed with JobStatus.Cancelled. When AllowCancel is false
  /// it throws before touching the thread.
  /// </summary>
  public void Cancel()
  {
    if (!m_AllowCancel)
      throw new JobException(Strings.a(31288));

    m_IsCancelling = true;
    try
    {
      Stop();
    }
    finally
    {
      m_IsCancelling = false;
      State.Name = string.Empty;
      Finish(new JobResult(JobStatus.Cancelled, string.Empty));
    }
  }

  /// <summary>
  /// Signals the worker and waits for it while pumping the caller's message queue with
  /// Application.DoEvents, so that work the job posted with BeginInvoke can still run. Returns true
  /// when no thread was running or the thread ended in time, and false when it had to be aborted.
  /// </summary>
  public bool Stop()
  {
    DateTime start = DateTime.Now;
    bool aborted = false;

    if (m_Thread == null || !m_Thread.IsAlive)
      return !aborted;

    m_StopEvent.Set();
    TimeSpan elapsed = TimeSpan.MinValue;

    while (m_Thread.IsAlive)
    {
      Application.DoEvents();
      elapsed = DateTime.Now.Subtract(start);

      ManualResetEvent[] handles = new ManualResetEvent[1];
      handles[0] = m_StoppedEvent;
      // The loop exits when the job has acknowledged the stop or when more than 5000 ms have
      // passed; a job that never calls CheckCancelled reaches the timeout.
      if (WaitHandle.WaitAll(handles, WaitIntervalMs, true) || elapsed.TotalMilliseconds > StopTimeoutMs)
      {
        // Join gives the thread a further 5000 ms, so Stop can block for about ten seconds in all.
        if (m_Thread.IsAlive && !m_Thread.Join(StopTimeoutMs))
        {
          m_Thread.Abort();
          aborted = true;
        }

        break;
      }
    }

    return !aborted;
  }

  /// <summary>
  /// Returns true when the job should end, and sets the result to Cancelled so that Run keeps it
  /// instead of marking the job Completed. Threaded runs test the stop event without waiting.
  /// Synchronous runs call the CancelQuery delegate; when several handlers are attached, its return
  /// value is that of the last one.
  /// </summary>
  protected bool CheckCancelled()
  {
    if (m_IsSynchronous)
    {
      // Copied to a local so that a handler removed on another thread between the null test and
      // the call cannot leave a null delegate.
      CancelCheckHandler handler = m_CancelQuery;
      if (handler != null && handler())
      {
        State.Result = new JobResult(JobStatus.Cancelled, string.Empty);
        return true;
      }

      return false;
    }

    if (m_StopEvent.WaitOne(0, true))
    {
      State.Result = new JobResult(JobStatus.Cancelled, string.Empty);
      // Tells Stop that the job saw the request and is about to return.
      m_StoppedEvent.Set();
      return true;
    }

    return false;
  }

  /// <summary>
  /// Runs after DoWork on the same thread, even when DoWork threw; an exception thrown here
  /// replaces the job's result.
  /// </summary>
  protected virtual void Cleanup()
  {
  }

  protected void RaiseProgress()
  {
    if (m_ProgressChanged != null)
      m_ProgressChanged(this, State);
  }

  /// <summary>
  /// ThumbnailLoader uses these byte fields as item counts within a pass.
  /// </summary>
  protected void ReportProgress(long bytesDone, long totalBytes)
  {
    State.BytesDone = bytesDone;
    State.TotalBytes = totalBytes;
    if (m_ProgressChanged != null)
      m_ProgressChanged(this, State);
  }

  protected void ReportStatus(string status)
  {
    State.Name = status;
    if (m_ProgressChanged != null)
      m_ProgressChanged(this, State);
  }

  protected void ReportProgressWithStatus(long bytesDone, long totalBytes, string status)
  {
    State.BytesDone = bytesDone;
    State.TotalBytes = totalBytes;
    State.Name = status;
    if (m_ProgressChanged != null)
      m_ProgressChanged(this, State);
  }

  /// <summary>
  /// IsCompleted is cleared at the start of each run, and only this method sets it again.
  /// </summary>
  protected void MarkComplete()
  {
    m_IsCompleted = true;
  }

  /// <summary>
  /// The result is stored even when Completed is suppressed, so the value Execute returns still
  /// reflects it.
  /// </summary>
  private void Finish(JobResult result)
  {
    State.Result = result;
    if (m_IsCancelling)
      return;

    if (m_Completed != null)
      m_Completed(this, State);
  }

  /// <summary>
  /// Shared by both modes. The result is Completed if DoWork left it at None, whatever DoWork set
  /// otherwise (Cancelled, for example, via CheckCancelled), or Faulted with the exception when
  /// DoWork or Cleanup threw.
  /// </summary>
  private void Run()
  {
    m_IsCompleted = false;
    State.Reset();

    JobResult result;
    try
    {
      try
      {
        DoWork();
        // A job that returned without setting a status counts as completed.
        if (State.Result.Status == JobStatus.None)
          State.Result = new JobResult(JobStatus.Completed);

        result = State.Result;
      }
      catch (Exception ex)
      {
        result = new JobResult(ex);
      }
    }
    finally
    {
      try
      {
        Cleanup();
      }
      catch (Exception ex)
      {
        result = new JobResult(ex);
      }
    }

    Finish(result);
  }

  protected abstract void DoWork();
}
#endregion
#region ThumbnailLoader

/// <summary>
/// Loads thumbnails in passes, one per provider in the snapshot. An item takes part in the pass
/// that matches its PassIndex and moves on after each load. Example: with two providers and fresh
/// items A and B, pass 0 loads both with the first provider, their PassIndex becomes 1, and pass 1
/// loads them again with the second provider. By default it runs on a below-normal background
/// thread.
/// </summary>
internal sealed class ThumbnailLoader : WorkerBase
{
  public const bool DefaultIsBackground = true;
  public const ThreadPriority DefaultPriority = ThreadPriority.BelowNormal;
  /// <summary>
  /// With a non-zero interval, providers store results and a timer flushes them, every 250 ms by
  /// default; an interval of zero applies each item at once.
  /// </summary>
  public const int DefaultIntervalMs = 250;
  private BetterThumbnailBrowserItem m_CurrentItem;
  private int m_Interval = DefaultIntervalMs;
  private System.Threading.Timer m_Timer;
  private readonly object m_SyncRoot = new object();
  /// <summary>
  /// Set by RequestStop from another thread and read between items, always under m_SyncRoot.
  /// </summary>
  private bool m_StopRequested;

  public BetterThumbnailBrowserItem CurrentItem
  {
    get
    {
      return m_CurrentItem;
    }
    private set
    {
      m_CurrentItem = value;
    }
  }

  public int Interval
  {
    get
    {
      return m_Interval;
    }
    set
    {
      if (value < 0) throw new ArgumentOutOfRangeException("value");

      m_Interval = value;
    }
  }

  private bool StopRequested
  {
    get
    {
      lock (m_SyncRoot)
      {
        return m_StopRequested;
      }
    }
    set
    {
      lock (m_SyncRoot)
      {
        m_StopRequested = value;
      }
    }
  }

  public ThumbnailLoader()
  {
    IsBackground = DefaultIsBackground;
    WorkerPriority = DefaultPriority;
  }

  /// <summary>
  /// Unlike Stop or Cancel, this does not end the job. After the item being loaded, DoWork rereads
  /// the snapshot and starts over from pass 0, so changes made to the snapshot before the call take
  /// effect.
  /// </summary>
  public void RequestStop()
  {
    StopRequested = true;
  }

  protected override void DoWork()
  {
    if (State == null) throw new ArgumentNullException(Strings.a(31469));
    if (State.Context == null) throw new ArgumentNullException(Strings.a(31483));

    m_CurrentItem = null;

    // With a timer, LoadItem is told not to synchronize and the providers keep their results until
    // a tick; without one, each LoadItem call applies its result right away.
    bool useTimer = Interval != 0;
    // The first callback fires immediately, then every Interval ms on a thread-pool thread until
    // Cleanup disposes the timer.
    if (useTimer)
      m_Timer = new System.Threading.Timer(LoadStoredItems, null, 0, Interval);

    bool restart;
    do
    {
      restart = false;
      // Cleared at the top of each round so that the request which caused this restart does not
      // trigger another.
      StopRequested = false;

      LoadingSnapshot snapshot = (LoadingSnapshot)State.Context;
      ReadOnlyCollection<BetterThumbnailBrowserItem> items;
      ReadOnlyCollection<LoadingProvider> providers;
      Size targetSize;

      // Read under the snapshot's lock so that items, providers and size come from one state;
      // LoadStoredItems takes the same lock on the timer thread.
      lock (State.Context)
      {
        items = snapshot.Items;
        providers = snapshot.Providers;
        targetSize = snapshot.TargetSize;
      }

      // When any image provider sets RestartOnExpand, each item whose current image CompareSizes
      // ranks below both its maximum size and the target size has ResetPass called on it before
      // the passes run.
      bool restartOnExpand = false;
      foreach (LoadingProvider provider in providers)
      {
        ImageLoadingProvider imageProvider = provider as ImageLoadingProvider;
        if (imageProvider != null && imageProvider.RestartOnExpand)
        {
          restartOnExpand = true;
          break;
        }
      }

      if (restartOnExpand)
      {
        foreach (BetterThumbnailBrowserItem item in items)
        {
          lock (item.SyncRoot)
          {
            Image image = item.Image;
            if (image != null && ImageLoadingProvider.CompareSizes(image.Size, item.MaximumImageSize) < 0 && ImageLoadingProvider.CompareSizes(image.Size, targetSize) < 0)
              item.ResetPass();
          }
        }
      }

      int passCount = providers.Count;
      List<BetterThumbnailBrowserItem> passItems = new List<BetterThumbnailBrowserItem>(items.Count);

      // Passes run in provider order, and the loop stops early once a restart is requested.
      for (int passIndex = 0; passIndex < passCount && !restart; passIndex++)
      {
        LoadingProvider provider = providers[passIndex];
        passItems.Clear();

        foreach (BetterThumbnailBrowserItem item in items)
        {
          lock (item.SyncRoot)
          {
            // Only items whose PassIndex equals this pass and that are not marked Skip are taken,
            // so an item already moved past this pass is not loaded by it again.
            if (item.PassIndex == passIndex && !item.Skip)
              passItems.Add(item);
          }
        }

        // A provider's comparer decides the load order within its pass; without one, snapshot
        // order is kept.
        if (provider.ItemComparer != null)
          passItems.Sort(provider.ItemComparer);

        int itemCount = passItems.Count;
        // Progress counts items: TotalBytes is the pass's item count and BytesDone the zero-based
        // order of the item. Example: with four items, progress is raised with BytesDone 0, 1, 2
        // and 3 of 4.
        State.TotalBytes = itemCount;

        for (int itemOrder = 0; itemOrder < itemCount; itemOrder++)
        {
          State.BytesDone = itemOrder;
          m_CurrentItem = passItems[itemOrder];
          // synchronize is true only when there is no timer, so the provider applies the result
          // itself instead of storing it.
          provider.LoadItem(m_CurrentItem, targetSize, !useTimer);

          // Cancellation is checked only after the current item has loaded, and the method returns
          // without moving that item to the next pass.
          if (CheckCancelled())
            return;

          // On a restart request the item is not advanced, so the next round loads it again.
          if (StopRequested)
          {
            restart = true;
            break;
          }

          // Advancing the item removes it from this pass's selection in a later round and puts it
          // into the next pass.
          lock (m_CurrentItem.SyncRoot)
          {
            m_CurrentItem.IncrementPass();
          }

          // The pass info is stored on the snapshot, because progress handlers receive only State.
          snapshot.CurrentInfo = new ItemPassInfo(m_CurrentItem, passIndex, passCount, itemOrder, itemCount);
          RaiseProgress();
        }
      }
    }
    while (restart);
  }

  /// <summary>
  /// Stops the timer and flushes whatever the providers still hold, so results stored since the
  /// last tick are not lost; this runs even when DoWork threw or was cancelled.
  /// </summary>
  protected override void Cleanup()
  {
    if (m_Timer != null)
      m_Timer.Dispose();

    LoadStoredItems(null);
  }

  /// <summary>
  /// Called by the timer with a null state, and once from Cleanup. Each provider's LoadItems pushes
  /// its stored results toward the UI thread while the snapshot's lock is held.
  /// </summary>
  private void LoadStoredItems(object state)
  {
    lock (State.Context)
    {
      foreach (LoadingProvider provider in ((LoadingSnapshot)State.Context).Providers)
        provider.LoadItems();
    }
  }
}
#endregion
#region LoadingSnapshot

/// <summary>
/// The context a ThumbnailLoader reads: the items, the providers that define the passes, and the
/// target size. Items and providers start empty and reject null, so a fresh snapshot loads nothing
/// rather than failing.
/// </summary>
internal sealed class LoadingSnapshot : LoadContext
{
  private ReadOnlyCollection<BetterThumbnailBrowserItem> m_Items = new ReadOnlyCollection<BetterThumbnailBrowserItem>(new BetterThumbnailBrowserItem[0]);
  private ReadOnlyCollection<LoadingProvider> m_Providers = new ReadOnlyCollection<LoadingProvider>(new LoadingProvider[0]);
  private Size m_TargetSize = Size.Empty;
  private object m_CurrentInfo;

  public ReadOnlyCollection<BetterThumbnailBrowserItem> Items
  {
    get
    {
      return m_Items;
    }
    set
    {
      if (value == null) throw new ArgumentNullException("value");

      m_Items = value;
    }
  }

  public ReadOnlyCollection<LoadingProvider> Providers
  {
    get
    {
      return m_Providers;
    }
    set
    {
      if (value == null) throw new ArgumentNullException("value");

      m_Providers = value;
    }
  }

  public Size TargetSize
  {
    get
    {
      return m_TargetSize;
    }
    set
    {
      if (value.Width < 0 || value.Height < 0)
        throw new ArgumentOutOfRangeException("value");

      m_TargetSize = value;
    }
  }

  /// <summary>
  /// Written by the loader with a boxed ItemPassInfo after each item, and null until the first item
  /// has loaded.
  /// </summary>
  public object CurrentInfo
  {
    get
    {
      return m_CurrentInfo;
    }
    set
    {
      m_CurrentInfo = value;
    }
  }
}
#endregion
#region ItemPassInfo

/// <summary>
/// Immutable record of one loaded item and its place: the pass index and count, and the order and
/// count within that pass. It holds the same values as ItemLoadedEventArgs but without range
/// checks.
/// </summary>
internal struct ItemPassInfo
{
  private readonly BetterThumbnailBrowserItem m_Item;
  private readonly int m_PassIndex;
  private readonly int m_PassCount;
  private readonly int m_ItemOrder;
  private readonly int m_ItemCount;

  public BetterThumbnailBrowserItem Item
  {
    get
    {
      return m_Item;
    }
  }

  public int PassIndex
  {
    get
    {
      return m_PassIndex;
    }
  }

  public int PassCount
  {
    get
    {
      return m_PassCount;
    }
  }

  public int ItemOrder
  {
    get
    {
      return m_ItemOrder;
    }
  }

  public int ItemCount
  {
    get
    {
      return m_ItemCount;
    }
  }

  public ItemPassInfo(BetterThumbnailBrowserItem item, int passIndex, int passCount, int itemOrder, int itemCount)
  {
    m_Item = item;
    m_PassIndex = passIndex;
    m_PassCount = passCount;
    m_ItemOrder = itemOrder;
    m_ItemCount = itemCount;
  }
}
#endregion
#region LoadingProvider

namespace ComponentOwl.BetterThumbnailBrowser
{
  /// <summary>
  /// One loading pass. The loader calls LoadItem on the worker thread for each item of the pass,
  /// then calls LoadItems to deliver anything LoadItem held back. ItemComparer sets the order of
  /// items within the pass.
  /// </summary>
  public abstract class LoadingProvider
  {
    private readonly BetterThumbnailBrowser m_ThumbnailBrowser;
    private IComparer<BetterThumbnailBrowserItem> m_ItemComparer;
    private bool m_RestartOnScroll;

    #region <- pp ->

    /// <summary>
    /// Gets or sets the item comparer for sorting the loaded items.
    /// </summary>
    public IComparer<BetterThumbnailBrowserItem> ItemComparer
    {
      get { return m_ItemComparer; }
      set { m_ItemComparer = value; }
    }

    /// <summary>
    /// Gets or sets whether loading restarts on scrolling.
    /// </summary>
    public bool RestartOnScroll
    {
      get { return m_RestartOnScroll; }
      set { m_RestartOnScroll = value; }
    }

    /// <summary>
    /// Gets the thumbnail browser control.
    /// </summary>
    protected BetterThumbnailBrowser ThumbnailBrowser
    {
      get { return m_ThumbnailBrowser; }
    }

    #endregion

    /// <summary>
    /// Each provider is tied to one control, which it uses to reach the UI thread.
    /// </summary>
    protected LoadingProvider(BetterThumbnailBrowser thumbnailBrowser)
    {
      if (thumbnailBrowser == null) throw new ArgumentNullException("thumbnailBrowser");

      m_ThumbnailBrowser = thumbnailBrowser;
    }

    /// <summary>
    /// Loads the specified item.
    /// </summary>
    public abstract void LoadItem(BetterThumbnailBrowserItem item, Size targetImageSize, bool synchronize);

    /// <summary>
    /// Loads the items.
    /// </summary>
    public abstract void LoadItems();

    /// <summary>
    /// Represents a method that loads the items.
    /// </summary>
    protected delegate void LoadItemsDelegate();
  }
}
#endregion
#region CustomLoadingProvider

namespace ComponentOwl.BetterThumbnailBrowser
{
  /// <summary>
  /// A loading provider with full control.
  /// </summary>
  public abstract class CustomLoadingProvider : LoadingProvider
  {
    /// <summary>
    /// Results prepared on the worker thread and waiting for LoadItems. The list is locked on
    /// itself because the worker, timer and UI threads all use it.
    /// </summary>
    private readonly List<CustomLoadingProvider.StoredItem> m_StoredItems = new List<CustomLoadingProvider.StoredItem>();

    protected CustomLoadingProvider(BetterThumbnailBrowser thumbnailBrowser)
      : base(thumbnailBrowser)
    {
    }

    /// <summary>
    /// Loads the specified item asynchronously.
    /// </summary>
    protected abstract void LoadItemAsync(BetterThumbnailBrowserItem item, Size targetImageSize, out ILoadingProviderData data);

    /// <summary>
    /// Gets the specified item loading data synchronously.
    /// </summary>
    protected abstract void LoadItemSync(BetterThumbnailBrowserItem item, ILoadingProviderData data);

    /// <summary>
    /// Loads the specified item.
    /// </summary>
    public override void LoadItem(BetterThumbnailBrowserItem item, Size targetImageSize, bool synchronize)
    {
      ILoadingProviderData data;
      // The costly part runs on the caller's thread, which for ThumbnailLoader is the worker
      // thread; only its data crosses to the UI thread.
      LoadItemAsync(item, targetImageSize, out data);

      if (synchronize)
      {
        // BeginInvoke posts the work and returns without waiting, so the worker moves on to the
        // next item while the control applies this one.
        if (ThumbnailBrowser.InvokeRequired)
        {
          ThumbnailBrowser.BeginInvoke(new LoadItemSyncHandler(LoadItemSync), item, data);
        }
        else
        {
          LoadItemSync(item, data);
        }

        return;
      }

      // Without synchronize, the result is kept for a later LoadItems call instead of being
      // applied.
      lock (m_StoredItems)
      {
        m_StoredItems.Add(new CustomLoadingProvider.StoredItem(item, data));
      }
    }

    /// <summary>
    /// Loads the items.
    /// </summary>
    public override void LoadItems()
    {
      // On a non-UI thread, the call posts itself to the UI thread and returns with the list
      // untouched; the posted call then applies and clears the list under the same lock. Example:
      // a timer tick with three stored items posts once, and the UI thread applies all three in
      // one batch.
      lock (m_StoredItems)
      {
        if (m_StoredItems.Count == 0)
          return;

        if (ThumbnailBrowser.InvokeRequired)
          ThumbnailBrowser.BeginInvoke(new LoadItemsDelegate(LoadItems));
        else
        {
          LoadItemsSync(m_StoredItems);
          m_StoredItems.Clear();
        }
      }
    }

    /// <summary>
    /// Loads the specified items synchronously.
    /// </summary>
    protected virtual void LoadItemsSync(IEnumerable<CustomLoadingProvider.StoredItem> storedItems)
    {
      // BeginUpdate and EndUpdate bracket the batch so the control handles the changes together.
      ThumbnailBrowser.BeginUpdate();

      foreach (CustomLoadingProvider.StoredItem storedItem in storedItems)
        LoadItemSync(storedItem.Item, storedItem.Data);

      ThumbnailBrowser.EndUpdate();
    }

    private delegate void LoadItemSyncHandler(BetterThumbnailBrowserItem item, ILoadingProviderData data);

    /// <summary>
    /// Pairs an item with the data LoadItemAsync produced for it; the item is required, but the
    /// data may be null.
    /// </summary>
    protected class StoredItem
    {
      private readonly BetterThumbnailBrowserItem m_Item;
      private readonly ILoadingProviderData m_Data;

      public BetterThumbnailBrowserItem Item
      {
        get
        {
          return m_Item;
        }
      }

      public ILoadingProviderData Data
      {
        get
        {
          return m_Data;
        }
      }

      public StoredItem(BetterThumbnailBrowserItem item, ILoadingProviderData data)
      {
        if (item == null) throw new ArgumentNullException("item");

        m_Item = item;
        m_Data = data;
      }
    }
  }
}
#endregion
#region JobResult

/// <summary>
/// How a worker's job ended. None is the initial state, before anything has set a result.
/// </summary>
internal enum JobStatus
{
  None,
  Completed,
  Cancelled,
  Faulted
}

/// <summary>
/// The result of a worker's job: a status, with a text or, when Faulted, the exception.
/// </summary>
internal sealed class JobResult
{
  private readonly JobStatus m_Status;
  private readonly string m_Message;
  private readonly Exception m_Exception;

  public JobStatus Status
  {
    get
    {
      return m_Status;
    }
  }

  public string Message
  {
    get
    {
      return m_Message;
    }
  }

  public Exception Exception
  {
    get
    {
      return m_Exception;
    }
  }

  public JobResult(JobStatus status)
    : this(status, string.Empty)
  {
  }

  public JobResult(JobStatus status, string message)
  {
    m_Status = status;
    m_Message = message;
  }

  /// <summary>
  /// Turns an exception into a Faulted result whose message is copied from the exception; Run uses
  /// this for exceptions from DoWork and Cleanup.
  /// </summary>
  public JobResult(Exception exception)
  {
    if (exception == null) throw new ArgumentNullException("exception");

    m_Status = JobStatus.Faulted;
    m_Message = exception.Message;
    m_Exception = exception;
  }
}

/// <summary>
/// What a job works on; the worker hands it over in ProgressEventArgs.Context.
/// </summary>
internal abstract class LoadContext
{
}

/// <summary>
/// Receives the worker and its single shared progress object, the same instance on every call.
/// </summary>
internal delegate void LoaderCallback(object sender, ProgressEventArgs eventArgs);

/// <summary>
/// Asked by a synchronous job whether it should stop.
/// </summary>
internal delegate bool CancelCheckHandler();

/// <summary>
/// Thrown by WorkerBase.Cancel when AllowCancel is false.
/// </summary>
[Serializable]
internal class JobException : Exception
{
  public JobException(string message)
    : base(message)
  {
  }
}
#endregion
