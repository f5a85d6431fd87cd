/// <summary>
/// Thirteen plain values, Kind0 through Kind12, numbered 0 to 12.
/// </summary>
internal enum Kind
{
    Kind0 = 0,
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
    Kind7 = 7,
    Kind8 = 8,
    Kind9 = 9,
    Kind10 = 10,
    Kind11 = 11,
    Kind12 = 12
}
