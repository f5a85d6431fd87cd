internal class ProgressEventArgs : System.EventArgs
{
	private long bytesTransferred;
	private TransferTask source;
	private string label;
	private ProgressState state;
	private long totalBytes;
	public long BytesTransferred
	{
		get
		{
			return bytesTransferred;
		}
		set
		{
			bytesTransferred = value;
		}
	}
	public TransferTask Source
	{
		get
		{
			return source;
		}
		set
		{
			source = value;
		}
	}
	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}
	public int Percent
	{
		get
		{
			if (this.TotalBytes == 0)
			{
				return 0;
			}
			// Integer percent, truncated: 250 of 1000 bytes gives 25, 999 of 1000 gives 99.
			// Multiplying before dividing keeps precision; no clamping, so transferred above total
			// exceeds 100.
			return (int)(BytesTransferred * 100 / this.TotalBytes);
		}
	}
	public ProgressState State
	{
		get
		{
			return state;
		}
		set
		{
			Guard.NotNull(value, ResourceStringLoader.LookupString(32096));
			state = value;
		}
	}
	public long TotalBytes
	{
		get
		{
			return totalBytes;
		}
		set
		{
			totalBytes = value;
		}
	}
	/// <summary>
	/// Runs the parameterless constructor first, so Reset defaults apply before label and source
	/// are set.
	/// </summary>
	public ProgressEventArgs(string label, TransferTask source) : this()
	{
		this.label = label;
		this.source = source;
	}
	public ProgressEventArgs()
	{
		Reset();
	}
	public void Reset()
	{
		BytesTransferred = 0;
		// Total starts at 1, not 0, so a reset instance reports 0 percent through the division
		// path.
		this.TotalBytes = 1;
		this.Label = string.Empty;
		this.State = new ProgressState(Defaults.InitialState);
	}
}
