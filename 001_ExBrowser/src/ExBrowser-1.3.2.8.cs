using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;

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

    private static string FormatWith(this string format, IFormatProvider provider, object[] args)
    {
        ArgumentGuard.ThrowIfNull(format, "format");
        return string.Format(provider, format, args);
    }

    public static bool IsBlank(string value)
    {
        // Null throws, while an empty string counts as not blank. Only non-empty all-whitespace
        // input returns true.
        if (value == null)
            throw new ArgumentNullException("s");
        if (value.Length == 0)
            return false;
        for (int i = 0; i < value.Length; i++)
            if (!char.IsWhiteSpace(value[i]))
                return false;
        return true;
    }

    public static StringWriter CreateStringWriter(int capacity)
    {
        return new StringWriter(new StringBuilder(capacity), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The buffer must hold at least 6 chars. Nibbles are written from high to low, so U+00E9 gives
    /// 0, 0, 14, 9 in slots 2 to 5.
    /// </summary>
    public static void WriteUnicodeEscape(char c, char[] buffer)
    {
        buffer[0] = '\\';
        buffer[1] = 'u';
        buffer[2] = NullableHelper.fwh((c >> 12) & 15);
        buffer[3] = NullableHelper.fwh((c >> 8) & 15);
        buffer[4] = NullableHelper.fwh((c >> 4) & 15);
        buffer[5] = NullableHelper.fwh(c & 15);
    }

    public static TSource FindByName<TSource>(this IEnumerable<TSource> source, Func<TSource, string> keySelector, string name)
    {
        ValueMatcher<TSource> matcher = new ValueMatcher<TSource>();
        matcher.Selector = keySelector;
        matcher.Value = name;
        if (source == null)
            throw new ArgumentNullException("collection");
        if (matcher.Selector == null)
            throw new ArgumentNullException("keySelector");
        // A case-insensitive match is tried first. If it is ambiguous, only exact matches count.
        // With "Id" and "ID" and a lookup of "id", there is no exact match and the result is
        // default. Two exact matches make SingleOrDefault throw.
        IEnumerable<TSource> matches = source.Where(matcher.MatchesIgnoreCase);
        if (matches.Count() <= 1)
            return matches.SingleOrDefault();
        else
            return source.Where(matcher.MatchesExactly).SingleOrDefault();
    }

    public static string ToCamelCase(string value)
    {
        // Lowercases the leading run of capitals, but leaves the last one when a lowercase letter
        // follows it. "URLValue" becomes "urlValue", "ID" becomes "id", and "Name" becomes "name".
        if (string.IsNullOrEmpty(value) || !char.IsUpper(value[0]))
            return value;
        char[] chars = value.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            if (i == 1 && !char.IsUpper(chars[i]))
                break;
            bool hasNext = i + 1 < chars.Length;
            if (i > 0 & hasNext)
            {
                if (!char.IsUpper(chars[i + 1]))
                {
                    // A separator after the run ends it too: "AB C" becomes "ab C".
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
    /// Capitals start a new word unless they continue a run of capitals. A run ends before its last
    /// capital when a lowercase letter follows. "HTMLParser" becomes "html_parser" and "Hello
    /// World" becomes "hello_world". Spaces are dropped, and leading ones are ignored.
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
                // An explicit underscore resets the state so that a following capital adds no
                // second underscore.
                builder.Append('_');
                state = SnakeCaseState.Start;
            }
            else
            {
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

    public static bool StartsWithChar(this string value, char c)
    {
        // Empty strings give false rather than throwing.
        return value.Length > 0 && value[0] == c;
    }

    public static bool EndsWithChar(this string value, char c)
    {
        return value.Length > 0 && value[value.Length - 1] == c;
    }

    public static string TrimSubstring(this string value, int start, int length)
    {
        if (value == null)
            throw new ArgumentNullException();
        if (start < 0)
            throw new ArgumentOutOfRangeException("start");
        if (length < 0)
            throw new ArgumentOutOfRangeException("length");

        // With length 0, end is start - 1, so both loops are skipped and an empty string comes
        // back.
        int end = start + length - 1;
        if (end >= value.Length)
            throw new ArgumentOutOfRangeException("length");

        // The front scan stops one short of end so the back scan still sees the last char. An
        // all-whitespace range such as " " ends as an empty string.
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

    private enum SnakeCaseState
    {
        Start,
        Lower,
        Upper,
        NewWord
    }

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
internal static class FileSystemHelpers
{
    public static void CopyDirectory(string source, string destination)
    {
        // A trailing separator is appended so that name concatenation below forms a child path. An
        // empty destination throws here.
        if (destination[destination.Length - 1] != Path.DirectorySeparatorChar)
            destination += Path.DirectorySeparatorChar;
        if (!Directory.Exists(destination))
            Directory.CreateDirectory(destination);
        string[] entries = Directory.GetFileSystemEntries(source);
        // Each entry is copied on its own, and one that fails is skipped without stopping the
        // rest. Existing files are overwritten.
        foreach (string entry in entries)
        {
            try
            {
                if (Directory.Exists(entry))
                {
                    CopyDirectory(entry, destination + Path.GetFileName(entry));
                }
                else
                {
                    File.Copy(entry, destination + Path.GetFileName(entry), true);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static void CopyFiles(string sourceDirectory, string destinationDirectory, string searchPattern)
    {
        // Only the top level is copied, not subdirectories, and existing files are overwritten.
        string[] files = Directory.GetFiles(sourceDirectory, searchPattern);
        foreach (string file in files)
        {
            FileInfo info = new FileInfo(file);
            info.CopyTo((destinationDirectory + "\\") + (file.Replace(sourceDirectory, string.Empty)), true);
        }
    }
};
internal sealed class CancelNextConfirmationAction : ScriptActionBase
{
    private ConfirmationState target;

    public CancelNextConfirmationAction(ConfirmationState target)
    {
        this.target = target;
    }

    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
    {
        target.SetNextConfirmationState(false);
        return null;
    }
};
internal sealed class SwitchWindowAction : ScriptActionBase
{
    private WindowSelector windowSelector;

    public SwitchWindowAction(WindowSelector windowSelector)
    {
        this.windowSelector = windowSelector;
    }

    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
    {
        string message = string.Format(CultureInfo.InvariantCulture, "The window/tab '{0}' did not appear in {1} seconds.", new object[] { locator, value });
        WindowReadyCondition condition = new WindowReadyCondition(driver, locator, windowSelector);
        // The value is a timeout parsed with invariant culture, so non-numeric text throws
        // FormatException. Empty text uses the overload without a timeout.
        if (!string.IsNullOrEmpty(value))
        {
            long timeout = long.Parse(value, CultureInfo.InvariantCulture);
            condition.Wait(message, timeout);
        }
        else
        {
            condition.Wait(message);
        }
        return null;
    }

    private sealed class WindowReadyCondition : Waiter
    {
        private readonly string windowName;
        private readonly WindowSelector windowSelector;
        private readonly OpenQA.Selenium.IWebDriver driver;

        public WindowReadyCondition(OpenQA.Selenium.IWebDriver driver, string windowName, WindowSelector windowSelector)
        {
            this.driver = driver;
            this.windowName = windowName;
            this.windowSelector = windowSelector;
        }

        public override bool Until()
        {
            try
            {
                // The literal string "null", not a null reference, selects the selector path.
                if (windowName == "null")
                {
                    windowSelector.SelectPopUp(driver);
                }
                else
                {
                    try
                    {
                        driver.SwitchTo().Window(windowName);
                    }
                    catch (OpenQA.Selenium.NoSuchWindowException)
                    {
                        return false;
                    }
                }
                // A window still on about:blank is treated as not ready.
                return driver.Url != "about:blank";
            }
            catch (global::Selenium.SeleniumException)
            {
            }
            return false;
        }
    }
};
internal sealed class ClickElementAction : ScriptActionBase
{
    private readonly ElementFinder elementFinder;
    private readonly BrowserSession browserState;

    public ClickElementAction(BrowserSession browserState, ElementFinder elementFinder)
    {
        this.elementFinder = elementFinder;
        this.browserState = browserState;
    }

    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
    {
        browserState.EnsureActive();
        elementFinder.FindElement(driver, locator).Click();
        return null;
    }
};
internal sealed class MemberAccessor : IMemberValueProvider
{
    private readonly MemberInfo member;

    public MemberAccessor(MemberInfo member)
    {
        ArgumentGuard.ThrowIfNull(member, "member");
        this.member = member;
    }

    public void SetValue(object target, object value)
    {
        try
        {
            adg.huv(member, target, value);
        }
        catch (Exception ex)
        {
            // Any failure is rethrown with the member name and target type, and the original
            // exception is kept as inner.
            throw new JsonSerializationException("Error setting value of property {0} on value of type '{1}'."
                .FormatWith(CultureInfo.InvariantCulture, member.Name, target.GetType()), ex);
        }
    }

    public object GetValue(object target)
    {
        try
        {
            PropertyInfo property = member as PropertyInfo;
            PropertyInfo propertyInfo = property;
            // This exception is thrown inside the try, so the catch below wraps it like any other
            // failure.
            if (property != null && propertyInfo.PropertyType.IsByRef)
                throw new InvalidOperationException("Cannot read setter only property {0}.".FormatWith(CultureInfo.InvariantCulture, propertyInfo));
            return adg.huu(member, target);
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException("Error reading value of property {0} on value of type '{1}'."
                .FormatWith(CultureInfo.InvariantCulture, member.Name, target.GetType()), ex);
        }
    }
};
