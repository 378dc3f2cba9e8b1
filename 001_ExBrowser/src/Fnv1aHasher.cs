/// <summary>
/// Hashes a string FNV-1a style, one UTF-16 char per step; null gives 0, empty gives 2166136261.
/// </summary>
internal sealed class Fnv1aHasher
{
    internal static uint ComputeHash(string text)
    {
        uint hash = default(uint);
        if (text != null)
        {
            hash = 2166136261u;
            for (var i = 0; i < text.Length; i++)
            {
                hash = (text[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}
