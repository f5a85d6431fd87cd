using System;

internal class ProgressEventArgs : EventArgs
{
	public long BytesDone
	{
		get
		{
			return this.bytesDone;
		}
		set
		{
			this.bytesDone = value;
		}
	}

	public TransferSource Source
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

	public string Name
	{
		get
		{
			return this.name;
		}
		set
		{
			this.name = value;
		}
	}

	public int Percent
	{
		get
		{
			// A zero total returns 0 rather than dividing by zero. For example, 50 of 200 bytes
			// gives 25.
			if (this.TotalBytes == 0L)
			{
				return 0;
			}
			return (int)(this.BytesDone * 100L / this.TotalBytes);
		}
	}

	public TransferStatus Status
	{
		get
		{
			return this.status;
		}
		set
		{
			global::a.aw(value, Resources.a(28615));
			this.status = value;
		}
	}

	public long TotalBytes
	{
		get
		{
			return this.totalBytes;
		}
		set
		{
			this.totalBytes = value;
		}
	}

	/// <summary>
	/// Runs the reset first, so Check does not overwrite the name set here.
	/// </summary>
	public ProgressEventArgs(string name, TransferSource source) : this()
	{
		this.name = name;
		this.source = source;
	}

	public ProgressEventArgs()
	{
		this.Check();
	}

	/// <summary>
	/// Source is left unchanged by this reset.
	/// </summary>
	public void Check()
	{
		this.BytesDone = 0L;
		this.TotalBytes = 1L;
		this.Name = string.Empty;
		this.Status = new TransferStatus(Defaults.a);
	}

	private long bytesDone;

	private TransferSource source;

	private string name;

	private TransferStatus status;

	private long totalBytes;
}
