/// <summary>
/// Looks up the strings that the code keeps hidden from a reader. None is decoded here: the lookup
/// returns the number it is given, as text.
/// </summary>
internal static class ResourceStringLoader
{
    public static string ResolveString(int id) => id.ToString();
}
