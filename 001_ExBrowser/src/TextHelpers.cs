/*
 * Utility string helpers: provider-based formatting, a whitespace check, six-character Unicode
 * escapes, lookup by a string key, camel and snake case conversion, and trimming of a substring.
 * The four public FormatWith overloads pack their arguments into an array and pass it to the
 * private overload. FindByName sets up a ValueMatcher and uses its two methods as filters in a
 * two-pass search.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;

internal static class TextHelpers
{
    public static string FormatWith(this string format, IFormatProvider provider, object arg0)
    {
        return FormatWith(format, provider, new object[] { arg0 });
    }

    public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1)
    {
        return FormatWith(format, provider, new object[] { arg0, arg1 });
    }

    public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1, object arg2)
    {
        return FormatWith(format, provider, new object[] { arg0, arg1, arg2 });
    }

    public static string FormatWith(this string format, IFormatProvider provider, object arg0, object arg1, object arg2, object arg3)
    {
        return FormatWith(format, provider, new object[] { arg0, arg1, arg2, arg3 });
    }

    /// <summary>
    /// Checks format for null through ArgumentGuard before string.Format runs, so every public
    /// overload gets the same null check.
    /// </summary>
    private static string FormatWith(this string format, IFormatProvider provider, object[] args)
    {
        ArgumentGuard.ThrowIfNull(format, "format");
        return string.Format(provider, format, args);
    }

    /// <summary>
    /// An empty string returns false. Only a non-empty string made entirely of whitespace returns
    /// true, and null throws.
    /// </summary>
    public static bool IsBlank(string value)
    {
        if (value == null)
            throw new ArgumentNullException("s");
        if (value.Length == 0)
            return false;
        for (int i = 0; i < value.Length; i++)
            if (!char.IsWhiteSpace(value[i]))
                return false;
        return true;
    }

    /// <summary>
    /// The writer formats with the invariant culture. Capacity only sets the builder's starting
    /// size.
    /// </summary>
    public static StringWriter CreateStringWriter(int capacity)
    {
        return new StringWriter(new StringBuilder(capacity), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Buffer must hold at least six chars. After backslash and 'u', the four 4-bit groups of c go
    /// in from high to low. For example, 'A' (0x0041) yields groups 0, 0, 4, 1.
    /// </summary>
    public static void WriteUnicodeEscape(char c, char[] buffer)
    {
        buffer[0] = '\\';
        buffer[1] = 'u';
        buffer[2] = NullableHelper.IntToHex((c >> 12) & 15);
        buffer[3] = NullableHelper.IntToHex((c >> 8) & 15);
        buffer[4] = NullableHelper.IntToHex((c >> 4) & 15);
        buffer[5] = NullableHelper.IntToHex(c & 15);
    }

    /// <summary>
    /// Tries a case-insensitive match first, returning it or default when there are zero or one.
    /// With several, for example "Id" and "ID" when searching "id", it retries with an exact
    /// ordinal match. That retry gives default here, and SingleOrDefault throws if two items match
    /// exactly.
    /// </summary>
    public static TSource FindByName<TSource>(this IEnumerable<TSource> source, Func<TSource, string> keySelector, string name)
    {
        ValueMatcher<TSource> matcher = new ValueMatcher<TSource>();
        matcher.Selector = keySelector;
        matcher.Value = name;
        if (source == null)
            throw new ArgumentNullException("collection");
        if (matcher.Selector == null)
            throw new ArgumentNullException("keySelector");
        // Where is lazy, so Selector and Value must already be set, as they are above.
        IEnumerable<TSource> matches = source.Where(matcher.MatchesIgnoreCase);
        if (matches.Count() <= 1)
            return matches.SingleOrDefault();
        else
            return source.Where(matcher.MatchesExactly).SingleOrDefault();
    }

    /// <summary>
    /// Lowercases the leading run of capitals and leaves the rest as is. "Name" becomes "name",
    /// "ID" becomes "id", and "URLValue" becomes "urlValue" because the loop stops at 'V' once the
    /// following 'a' is lowercase.
    /// </summary>
    public static string ToCamelCase(string value)
    {
        if (string.IsNullOrEmpty(value) || !char.IsUpper(value[0]))
            return value;
        char[] chars = value.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            // When the second char is not a capital, only the first is lowered.
            if (i == 1 && !char.IsUpper(chars[i]))
                break;
            bool hasNext = i + 1 < chars.Length;
            if (i > 0 & hasNext)
            {
                if (!char.IsUpper(chars[i + 1]))
                {
                    // A capital followed by a separator is lowered and the loop ends. For example,
                    // "AB C" becomes "ab C".
                    if (!char.IsSeparator(chars[i + 1]))
                        break;
                    chars[i] = ToLowerInvariant(chars[i]);
                    break;
                }
            }
            chars[i] = ToLowerInvariant(chars[i]);
        }
        return new string(chars);
    }

    private static char ToLowerInvariant(char c)
    {
        c = char.ToLower(c, CultureInfo.InvariantCulture);
        return c;
    }

    /// <summary>
    /// Lowercases capitals and puts '_' between words. "XMLHttp" becomes "xml_http": the run X, M,
    /// L is kept together and '_' goes before 'H' because a lowercase 't' follows it.
    /// </summary>
    public static string ToSnakeCase(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;

        int i;
        StringBuilder builder = new StringBuilder();
        SnakeCaseState state = SnakeCaseState.Start;
        for (i = 0; i < value.Length; i++)
        {
            // Spaces are dropped and only mark a word break. Leading spaces leave the state at
            // Start, so no '_' is added for them.
            if (value[i] == ' ')
            {
                if (state != SnakeCaseState.Start)
                    state = SnakeCaseState.NewWord;
            }
            else if (char.IsUpper(value[i]))
            {
                switch (state)
                {
                    case SnakeCaseState.Upper:
                        bool hasNext = i + 1 < value.Length;
                        if (i > 0 & hasNext)
                        {
                            char next = value[i + 1];
                            if (!char.IsUpper(next) && next != '_')
                                builder.Append('_');
                        }
                        break;
                    case SnakeCaseState.Lower:
                    case SnakeCaseState.NewWord:
                        builder.Append('_');
                        break;
                }
                char lower = char.ToLower(value[i], CultureInfo.InvariantCulture);
                builder.Append(lower);
                state = SnakeCaseState.Upper;
            }
            else if (value[i] == '_')
            {
                builder.Append('_');
                state = SnakeCaseState.Start;
            }
            else
            {
                // A lowercase char after a space starts a new word, so "my name" becomes
                // "my_name".
                if (state == SnakeCaseState.NewWord)
                    builder.Append('_');
                builder.Append(value[i]);
                state = SnakeCaseState.Lower;
            }
        }
        return builder.ToString();
    }

    public static bool IsHighSurrogateChar(char c)
    {
        return char.IsHighSurrogate(c);
    }

    public static bool IsLowSurrogateChar(char c)
    {
        return char.IsLowSurrogate(c);
    }

    /// <summary>
    /// An empty string returns false, and a null value throws NullReferenceException on Length.
    /// </summary>
    public static bool StartsWithChar(this string value, char c)
    {
        return value.Length > 0 && value[0] == c;
    }

    public static bool EndsWithChar(this string value, char c)
    {
        return value.Length > 0 && value[value.Length - 1] == c;
    }

    /// <summary>
    /// Trims whitespace inside the range from start to start+length-1. For example, ("  ab  ", 0,
    /// 6) returns "ab". Zero length or an all-whitespace range returns "".
    /// </summary>
    public static string TrimSubstring(this string value, int start, int length)
    {
        if (value == null)
            throw new ArgumentNullException();
        if (start < 0)
            throw new ArgumentOutOfRangeException("start");
        if (length < 0)
            throw new ArgumentOutOfRangeException("length");

        int end = start + length - 1;
        if (end >= value.Length)
            throw new ArgumentOutOfRangeException("length");

        while (start < end)
            if (char.IsWhiteSpace(value[start]))
                start++;
            else
                break;
        while (end >= start)
            if (char.IsWhiteSpace(value[end]))
                end--;
            else
                break;
        return value.Substring(start, end - start + 1);
    }

    /// <summary>
    /// Start covers the beginning and the char after '_'. NewWord follows a space that came after
    /// other chars.
    /// </summary>
    private enum SnakeCaseState
    {
        Start,
        Lower,
        Upper,
        NewWord
    }

    /// <summary>
    /// Carries the key selector and target value for FindByName. Its two methods serve as Where
    /// predicates that differ only in case sensitivity.
    /// </summary>
    private sealed class ValueMatcher<T0>
    {
        public Func<T0, string> Selector;
        public string Value;

        public ValueMatcher()
        {
        }

        internal bool MatchesIgnoreCase(T0 item)
        {
            return string.Equals(Selector(item), Value, StringComparison.OrdinalIgnoreCase);
        }

        internal bool MatchesExactly(T0 item)
        {
            return string.Equals(Selector(item), Value, StringComparison.Ordinal);
        }
    }
};
