/*
 * Keeps one instance of each distinct string in a chained hash table, so repeated text maps to the
 * same string object. Intern adds a string when it is absent and returns the stored one. Lookup
 * finds stored text from a range of a char array and returns null when it is absent. Both compute
 * the same seeded hash, which lets Lookup find entries that Intern added.
 */
using System;

internal sealed class StringInterner
{
    /// <summary>
    /// Seeded once per process from the tick count, so bucket positions differ between runs but
    /// stay fixed within one.
    /// </summary>
    private static readonly int hashSeed;
    private int count;
    private StringInterner.Entry[] entries;

    static StringInterner()
    {
        hashSeed = global::System.Environment.TickCount;
    }

    public StringInterner()
    {
        // The mask initializer runs before this body despite its later position, so the table
        // starts with 32 buckets.
        entries = new StringInterner.Entry[mask + 1];
    }

    private int mask = 31;

    public string Lookup(char[] key, int start, int len)
    {
        if (len == 0)
        {
            return string.Empty;
        }
        int num = len + hashSeed;
        num += (num << 7) ^ key[start];
        int num2 = start + len;
        for (int j = start + 1; j < num2; j++)
        {
            num += (num << 7) ^ key[j];
        }
        // These shifts mix high bits into the low bits used for the bucket index. Masking a
        // negative hash with the positive mask still gives a valid index.
        num -= num >> 17;
        num -= num >> 11;
        num -= num >> 5;
        for (StringInterner.Entry entry = entries[num & mask]; entry != null; entry = entry.Next)
        {
            if (entry.HashCode == num && TextEquals(entry.Value, key, start, len))
            {
                return entry.Value;
            }
        }
        return null;
    }

    public string Intern(string key)
    {
        if (key == null)
        {
            throw new ArgumentNullException("key");
        }
        int length = key.Length;
        if (length == 0)
        {
            return string.Empty;
        }
        int num = length + hashSeed;
        for (int i = 0; i < key.Length; i++)
        {
            num += (num << 7) ^ key[i];
        }
        num -= num >> 17;
        num -= num >> 11;
        num -= num >> 5;
        for (StringInterner.Entry entry = entries[num & mask]; entry != null; entry = entry.Next)
        {
            if (entry.HashCode == num && entry.Value.Equals(key))
            {
                return entry.Value;
            }
        }
        return AddEntry(key, num);
    }

    private string AddEntry(string s, int hashCode)
    {
        int num = hashCode & mask;
        StringInterner.Entry entry = new StringInterner.Entry(s, hashCode, entries[num]);
        entries[num] = entry;
        // Growth starts when the count before this add equals the mask: with mask 31, the 32nd
        // entry doubles the table to 64 buckets (mask 63).
        if (count++ == mask)
        {
            Grow();
        }
        return entry.Value;
    }

    private void Grow()
    {
        StringInterner.Entry[] array = entries;
        int num = mask * 2 + 1;
        StringInterner.Entry[] array2 = new StringInterner.Entry[num + 1];
        for (int i = 0; i < array.Length; i++)
        {
            StringInterner.Entry entry = array[i];
            while (entry != null)
            {
                // The stored hash codes let entries move without being rehashed. Each entry is
                // prepended to its new chain, so chain order reverses.
                int num2 = entry.HashCode & num;
                StringInterner.Entry next = entry.Next;
                entry.Next = array2[num2];
                array2[num2] = entry;
                entry = next;
            }
        }
        entries = array2;
        mask = num;
    }

    private static bool TextEquals(string text, char[] key, int start, int length)
    {
        if (text.Length != length)
        {
            return false;
        }
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] != key[start + i])
            {
                return false;
            }
        }
        return true;
    }

    private sealed class Entry
    {
        internal readonly string Value;
        internal readonly int HashCode;
        internal StringInterner.Entry Next;

        internal Entry(string value, int hash, StringInterner.Entry next)
        {
            Value = value;
            HashCode = hash;
            Next = next;
        }
    }
}
