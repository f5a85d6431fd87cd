/// <summary>
/// Four plain values, Mode0 to Mode3, numbered 0 to 3.
/// </summary>
internal enum Mode
{
    Mode0 = 0,
    Mode1 = 1,
    Mode2 = 2,
    Mode3 = 3
}
