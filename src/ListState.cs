/// <summary>
/// Three plain values, State0 to State2, numbered 0 to 2.
/// </summary>
internal enum ListState
{
    State0 = 0,
    State1 = 1,
    State2 = 2
}
