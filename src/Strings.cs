/// <summary>
/// Where the code keeps its hidden strings. The texts themselves are not restored: each id
/// stands for a stable mark, "s" followed by the id, which is also a valid XML element name.
/// </summary>
internal static class Strings
{
    public static string a(int id)
    {
        return "s" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
