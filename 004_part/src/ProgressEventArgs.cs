using System;

class ProgressEventArgs: EventArgs {
	#region Fields
	private long _bytesDone;
	private ProgressSource _tag   ;
	private string _message ;
	private ProgressState _options  ;
	private long _total ;

	#endregion

	#region Properties
	public long BytesDone {
		get {
			return _bytesDone;
		}
		set {
			_bytesDone = value;
		}
	}
	public ProgressSource Tag {
		get{
			return _tag;
		}
		set {
			_tag   = value;
		}
	}
	public string Message {
		get {
			return _message;
		}
		set {
			_message = value;
		}
	}
	public int Percent {
		get {
			if (Total == 0)
				return 0;
			// Integer percentage, truncated toward zero: 50 of 200 bytes gives 25. Not clamped, so
			// BytesDone beyond Total gives over 100. BytesDone*100 can overflow for very large
			// values.
			return (int)(BytesDone*100/Total);
		}
	}
	public ProgressState Options {
		get {
			return _options  ;
		}
		set {
			Argument.IsNotNull(value, "itemDone");
			_options   = value;
		}
	}
	public long Total {
		get {
			return _total ;
		}
		set {
			_total  = value;
		}
	}
	#endregion

	#region Constructors
	public ProgressEventArgs (string message  , ProgressSource tag):this() {
		_message = message  ;
		_tag    = tag  ;

	}

	public ProgressEventArgs() {
		// The message and tag constructor chains here, so its fields are set after Reset.
		this.Reset();
	}
	#endregion

	public void Reset() {
		// Reset current values
		this.BytesDone          = 0 ;
		// Total starts at 1, not 0, so Percent reads 0 until a real total is set.
		this.Total              = 1 ;
		this.Message      = string.Empty ;

		this.Options = new ProgressState(Defaults.a);
	}
}
