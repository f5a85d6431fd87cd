using System;

internal class ProgressEventArgs : System.EventArgs
{
    private long transferred;

    private TransferItem source;

    private string description;

    private TransferContext context;

    private long total;

    public long Transferred
    {
        get
        {
            return this.transferred;
        }
        set
        {
            this.transferred = value;
        }
    }

    public TransferItem Source
    {
        get
        {
            return this.source;
        }
        set
        {
            this.source = value;
        }
    }

    public string Description
    {
        get
        {
            return this.description;
        }
        set
        {
            this.description = value;
        }
    }

    public int Percent
    {
        get
        {
            // A zero total yields 0 instead of dividing by zero.
            if (this.Total == 0)
            {
                return 0;
            }
            // Integer division truncates toward zero, so 512 of 2048 bytes gives 25, and 2047 of
            // 2048 gives 99.
            return (int)(this.Transferred * 100 / this.Total);
        }
    }

    public TransferContext Context
    {
        get
        {
            return this.context;
        }
        set
        {
            global::a.aw(value, dx.a(40192));
            this.context = value;
            return;
        }
    }

    public long Total
    {
        get
        {
            return this.total;
        }
        set
        {
            this.total = value;
        }
    }

    /// <summary>
    /// The chained constructor runs Reset first, so the description and source given here replace
    /// the reset values.
    /// </summary>
    public ProgressEventArgs(string description, TransferItem source)
        : this()
    {
        this.description = description;
        this.source = source;
    }

    public ProgressEventArgs()
    {
        this.Reset();
    }

    public void Reset()
    {
        long initial = 0;
        this.Transferred = initial;
        // A total of 1 with nothing transferred makes Percent read 0 after a reset.
        this.Total = 1;
        this.Description = string.Empty;
        this.Context = new TransferContext(TransferDefaults.a);
        return;
    }
}
