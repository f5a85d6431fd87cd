/*
 * Tracks a panel's state by applying triggers, starting at Closed because that is the zero value
 * of PanelState. Each state pairs open or closed with an interaction level: plain, highlighted,
 * active, or pressed, which exists only when open. Reset, Leave, Open and Close are accepted in
 * every state. Hover, Activate, Press and Release are accepted only in some open states and
 * otherwise throw the exception built by CreateUnhandledException.
 */
using System;

internal enum PanelTrigger
{
	Reset,
	Leave,
	Open,
	Close,
	Hover,
	Activate,
	Press,
	Release
}

internal enum PanelState
{
	Closed,
	ClosedHighlighted,
	ClosedActive,
	Open,
	OpenHighlighted,
	OpenActive,
	OpenPressed
}

/// <summary>
/// Tracks the state of a panel by applying triggers.
/// </summary>
internal sealed class StateMachine
{
	#region Instance Fields 

	private PanelState state;

	#endregion Instance Fields 
	#region Properties 

	/// <summary>
	/// Gets the current state.
	/// </summary>
	/// <value>The current state.</value>
	public PanelState CurrentState => state;

	#endregion Properties 

	#region Methods 

	/// <summary>
	/// Applies the specified trigger to the current state.
	/// </summary>
	/// <param name="trigger">The trigger to apply.</param>
	public void ApplyTrigger(PanelTrigger trigger)
	{
		switch (trigger)
		{
		case PanelTrigger.Reset: state = PanelState.Closed; break;
		// Leave drops highlight, activity and pressing but keeps the open or closed half, so
		// OpenPressed becomes Open and ClosedActive becomes Closed.
		case PanelTrigger.Leave:
			switch (state)
			{
			case PanelState.Closed: break;
			case PanelState.ClosedHighlighted: state = PanelState.Closed; break;
			case PanelState.ClosedActive: state = PanelState.Closed; break;
			case PanelState.Open: break;
			case PanelState.OpenHighlighted: state = PanelState.Open; break;
			case PanelState.OpenActive: state = PanelState.Open; break;
			case PanelState.OpenPressed: state = PanelState.Open; break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		// Open and Close switch the open or closed half and carry the interaction level across, so
		// ClosedHighlighted opens to OpenHighlighted.
		case PanelTrigger.Open:
			switch (state)
			{
			case PanelState.Closed: state = PanelState.Open; break;
			case PanelState.ClosedHighlighted: state = PanelState.OpenHighlighted; break;
			case PanelState.ClosedActive: state = PanelState.OpenActive; break;
			case PanelState.Open: break;
			case PanelState.OpenHighlighted: break;
			case PanelState.OpenActive: break;
			case PanelState.OpenPressed: break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		case PanelTrigger.Close:
			switch (state)
			{
			case PanelState.Closed: break;
			case PanelState.ClosedHighlighted: break;
			case PanelState.ClosedActive: break;
			case PanelState.Open: state = PanelState.Closed; break;
			case PanelState.OpenHighlighted: state = PanelState.ClosedHighlighted; break;
			case PanelState.OpenActive: state = PanelState.ClosedActive; break;
			// There is no closed pressed state, so a pressed panel closes to ClosedActive and
			// reopens as OpenActive.
			case PanelState.OpenPressed: state = PanelState.ClosedActive; break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		// Hover throws on active, pressed or closed panels rather than lowering the state.
		case PanelTrigger.Hover:
			switch (state)
			{
			case PanelState.Open: state = PanelState.OpenHighlighted; break;
			case PanelState.OpenHighlighted: break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		case PanelTrigger.Activate:
			switch (state)
			{
			case PanelState.Open: state = PanelState.OpenActive; break;
			case PanelState.OpenHighlighted: state = PanelState.OpenActive; break;
			case PanelState.OpenActive: break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		// Press needs OpenActive, so from Open the sequence Hover, Activate, Press gives
		// OpenHighlighted, OpenActive, then OpenPressed.
		case PanelTrigger.Press:
			switch (state)
			{
			case PanelState.OpenActive: state = PanelState.OpenPressed; break;
			case PanelState.OpenPressed: break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		// Release only undoes a press; other open states stay as they are and closed states throw.
		case PanelTrigger.Release:
			switch (state)
			{
			case PanelState.Open: break;
			case PanelState.OpenHighlighted: break;
			case PanelState.OpenActive: break;
			case PanelState.OpenPressed: state = PanelState.OpenActive; break;
			default: throw CreateUnhandledException(trigger);
			}

			break;
		// Reached only for a value outside the eight enum members, such as a cast integer.
		default:
			throw new ApplicationException(string.Format("The command \"{0}\" isn't supported!", trigger));
		}
	}

	/// <summary>
	/// The exception is returned rather than thrown, so each case can write throw with it; its
	/// message names the state held before the trigger.
	/// </summary>
	private InvalidOperationException CreateUnhandledException(PanelTrigger trigger)
	{
		return new InvalidOperationException(string.Format("The command \"{0}\" in the action mode \"{1}\" is unhandled.", trigger, state));
	}

	#endregion Methods 
}// StateMachine 
