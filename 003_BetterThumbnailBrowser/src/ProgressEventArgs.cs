using System;

internal class ProgressEventArgs : EventArgs {
    private long bytesDone;
    private LoadContext transfer;
    private string name;
    private JobResult destination;
    private long totalBytes;

    public long BytesDone {
        get { return bytesDone; }
        set { bytesDone = value; }
    }

    public LoadContext Transfer {
        get { return transfer; }
        set { transfer = value; }
    }

    public string Name {
        get { return name; }
        set { name = value; }
    }

    public int Percent {
        // Returns 0 when TotalBytes is 0; otherwise integer percent truncated, e.g. 250 of 1000
        // bytes gives 25. Values outside 0-100 pass through unclamped.
        get { return TotalBytes == 0L ? 0 : (int) (BytesDone*100L/TotalBytes); }
    }

    public JobResult Destination {
        get { return destination; }
        set {
            global::Guard.NotNull(value, Strings.a(22494));
            destination = value;
        }
    }

    public long TotalBytes {
        get { return totalBytes; }
        set { totalBytes = value; }
    }

    /// <summary>
    /// The chained constructor runs Reset first, so the name and context given here overwrite its
    /// defaults.
    /// </summary>
    public ProgressEventArgs(string name, LoadContext transfer) : this() {
        this.name = name;
        this.transfer = transfer;
    }

    public ProgressEventArgs() {
        Reset();
    }

    public void Reset() {
        long start = 0L;
        BytesDone = start;
        // Set to 1, not 0, so Percent reads 0 after a reset.
        TotalBytes = 1L;
        Name = string.Empty;
        Destination = new JobResult(JobStatus.None);
    }
}
