namespace StringResources
{
    /// <summary>
    /// Looks up the strings that the plug-in keeps hidden from a reader. The hidden text is not
    /// decoded here: the lookup returns the number it is given, as text.
    /// </summary>
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
