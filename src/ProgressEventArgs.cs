/*
 * Carries progress for a named load: bytes done against a total, a percentage derived from them, a
 * context and a job result, all resettable to a zero-progress state.
 */
using System;

internal class ProgressEventArgs : EventArgs {
    private long bytesDone;
    private LoadContext context;
    private string name;
    private JobResult result;
    private long totalBytes;

    public long BytesDone {
        get { return bytesDone; }
        set { bytesDone = value; }
    }

    public LoadContext Context {
        get { return context; }
        set { context = value; }
    }

    public string Name {
        get { return name; }
        set { name = value; }
    }

    public int Percent {
        // Integer arithmetic truncates, so 50 of 200 bytes gives 5000/200 = 25; a zero total
        // yields 0 instead of dividing by zero.
        get { return TotalBytes == 0L ? 0 : (int) (BytesDone*100L/TotalBytes); }
    }

    public JobResult Result {
        get { return result; }
        set {
            global::Guard.NotNull(value, Strings.a(22494));
            result = value;
        }
    }

    public long TotalBytes {
        get { return totalBytes; }
        set { totalBytes = value; }
    }

    /// <summary>
    /// Chaining to the parameterless constructor runs Reset first, so the given name then replaces
    /// the empty one.
    /// </summary>
    public ProgressEventArgs(string name, LoadContext context) : this() {
        this.name = name;
        this.context = context;
    }

    public ProgressEventArgs() {
        Reset();
    }

    public void Reset() {
        BytesDone = 0L;
        TotalBytes = 1L;
        Name = string.Empty;
        Result = new JobResult(JobStatus.None);
    }
}
