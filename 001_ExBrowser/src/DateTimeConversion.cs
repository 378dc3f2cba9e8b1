/*
 * Converts between DateTime/DateTimeOffset values and two text forms: an ISO 8601 style form, and
 * a millisecond count wrapped in a prefix and suffix loaded from resources. It also does Unix
 * millisecond arithmetic. Parsing enters through the TryParseDateTime and TryParseDateTimeOffset
 * overloads, which pick a reader from the first character and the length, then fall back to an
 * exact parse with a caller-supplied format; every DateTime result passes through ConvertKind to
 * apply the requested DateTimeZoneHandling. Writing enters through WriteDateTime and
 * WriteDateTimeOffset, which fill a 64-char buffer through FormatDateTime, FormatIsoDateTime and
 * FormatOffset; each returns the next free index so the calls can be chained. No mutable state is
 * kept, and only the local time zone is consulted.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

internal static class DateTimeConversion
{
    /// <summary>
    /// Ticks of 1970-01-01T00:00:00, the Unix epoch; subtracting it and dividing by 10000 turns
    /// ticks into Unix milliseconds.
    /// </summary>
    internal static readonly long EpochTicks = 621355968000000000L;

    /// <summary>
    /// Cumulative days before each month in a common year: entry i is the 0-based day-of-year on
    /// which month i+1 starts, and the closing 365 stops the month scan in GetDateParts.
    /// </summary>
    private static readonly int[] DaysToMonth365 = new int[] { 0, 31, 59, 90, 120, 151, 181, 212, 243, 273, 304, 334, 365 };

    /// <summary>
    /// Same table for leap years, one day later from March on.
    /// </summary>
    private static readonly int[] DaysToMonth366 = new int[] { 0, 31, 60, 91, 121, 152, 182, 213, 244, 274, 305, 335, 366 };

    /// <summary>
    /// The offset varies with daylight saving, so it is taken at t itself rather than once for all
    /// values.
    /// </summary>
    public static TimeSpan GetLocalOffset(this DateTime t)
    {
        return TimeZoneInfo.Local.GetUtcOffset(t);
    }

    public static XmlDateTimeSerializationMode ToXmlMode(DateTimeKind kind)
    {
        // Any value outside the three named kinds is rejected with ArgumentOutOfRangeException.
        switch (kind)
        {
            case DateTimeKind.Local:
                return XmlDateTimeSerializationMode.Local;
            case DateTimeKind.Unspecified:
                return XmlDateTimeSerializationMode.Unspecified;
            case DateTimeKind.Utc:
                return XmlDateTimeSerializationMode.Utc;
            default:
                throw ArgumentHelper.CreateArgumentOutOfRangeException(ResourceStringLoader.ResolveString(2017577880), kind, ResourceStringLoader.ResolveString(2017577859));
        }
    }

    /// <summary>
    /// Final step of every DateTime parse. Local and Utc shift the clock through
    /// EnsureLocal/EnsureUtc; Unspecified keeps the same ticks and only drops the kind, so 10:00Z
    /// becomes a zoneless 10:00; RoundtripKind returns the value untouched. Unknown option values
    /// throw ArgumentException.
    /// </summary>
    internal static DateTime ConvertKind(DateTime value, DateTimeZoneHandling dateTimeOption)
    {
        switch (dateTimeOption)
        {
            case DateTimeZoneHandling.Local:
                value = DateTimeConversion.EnsureLocal(value);
                break;
            case DateTimeZoneHandling.Utc:
                value = DateTimeConversion.EnsureUtc(value);
                break;
            case DateTimeZoneHandling.Unspecified:
                value = new DateTime(value.Ticks, DateTimeKind.Unspecified);
                break;
            case DateTimeZoneHandling.RoundtripKind:
                break;
            default:
                throw new ArgumentException(ResourceStringLoader.ResolveString(2017577960));
        }
        return value;
    }

    private static DateTime EnsureLocal(DateTime value)
    {
        // Unspecified values are taken to be local clock time already, so only their label
        // changes; only Utc values are actually shifted.
        switch (value.Kind)
        {
            case DateTimeKind.Unspecified:
                return new DateTime(value.Ticks, DateTimeKind.Local);
            case DateTimeKind.Utc:
                return value.ToLocalTime();
            case DateTimeKind.Local:
                return value;
            default:
                return value;
        }
    }

    private static DateTime EnsureUtc(DateTime value)
    {
        // Mirror of EnsureLocal: Unspecified is relabelled as UTC without moving the clock, and
        // Local is shifted by the zone rules.
        switch (value.Kind)
        {
            case DateTimeKind.Unspecified:
                return new DateTime(value.Ticks, DateTimeKind.Utc);
            case DateTimeKind.Utc:
                return value;
            case DateTimeKind.Local:
                return value.ToUniversalTime();
            default:
                return value;
        }
    }

    /// <summary>
    /// Utc values need no shift; every other kind, Unspecified included, is treated as local and
    /// shifted by the local offset at that instant.
    /// </summary>
    private static long ToUniversalTicks(DateTime value)
    {
        if (value.Kind == DateTimeKind.Utc)
        {
            return value.Ticks;
        }
        return DateTimeConversion.ToUniversalTicks(value, value.GetLocalOffset());
    }

    /// <summary>
    /// Subtracts the offset to reach UTC ticks, so 12:00 at +02:00 gives 10:00. MinValue and
    /// MaxValue pass through unchanged so those sentinels survive a round trip. Any other result
    /// outside the DateTime range is clamped to 0 or to MaxValue.Ticks instead of throwing.
    /// </summary>
    private static long ToUniversalTicks(DateTime value, TimeSpan utcOffset)
    {
        if (value.Kind == DateTimeKind.Utc || value == DateTime.MaxValue || value == DateTime.MinValue)
        {
            return value.Ticks;
        }
        long num = value.Ticks - utcOffset.Ticks;
        if (num > 3155378975999999999L)
        {
            return 3155378975999999999L;
        }
        if (num < 0L)
        {
            return 0L;
        }
        return num;
    }

    /// <summary>
    /// The caller supplies the offset, so a DateTimeOffset's own offset can be used instead of the
    /// local zone.
    /// </summary>
    internal static long ToUnixMilliseconds(DateTime value, TimeSpan offset)
    {
        return DateTimeConversion.TicksToMilliseconds(DateTimeConversion.ToUniversalTicks(value, offset));
    }

    internal static long ToUnixMilliseconds(DateTime value)
    {
        return DateTimeConversion.ToUnixMilliseconds(value, true);
    }

    /// <summary>
    /// With treatLocalAsOffset false, the raw ticks are used as if already UTC, whatever the kind.
    /// </summary>
    internal static long ToUnixMilliseconds(DateTime value, bool treatLocalAsOffset)
    {
        return DateTimeConversion.TicksToMilliseconds(treatLocalAsOffset ? DateTimeConversion.ToUniversalTicks(value) : value.Ticks);
    }

    /// <summary>
    /// Integer division truncates toward zero, so sub-millisecond parts before 1970 move toward the
    /// epoch: -15000 ticks gives -1 ms.
    /// </summary>
    private static long TicksToMilliseconds(long ticks)
    {
        return (ticks - DateTimeConversion.EpochTicks) / 10000L;
    }

    /// <summary>
    /// Inverse of TicksToMilliseconds; the result is always of Utc kind. Counts whose ticks fall
    /// outside the DateTime range make the constructor throw.
    /// </summary>
    internal static DateTime FromUnixMilliseconds(long milliseconds)
    {
        return new DateTime(milliseconds * 10000L + DateTimeConversion.EpochTicks, DateTimeKind.Utc);
    }

    /// <summary>
    /// Reads an ISO-style segment with IsoDateTimeParser and builds the clock time, then resolves
    /// the zone designator. Without a designator the value keeps the Unspecified kind from
    /// CreateDateTime. A Z makes it Utc, and an explicit offset is converted to UTC and then to
    /// local time before ConvertKind runs.
    /// </summary>
    internal static bool TryReadDateTime(CharSegment str, DateTimeZoneHandling option, out DateTime value)
    {
        IsoDateTimeParser parser = default(IsoDateTimeParser);
        if (!parser.Parse(str.GetBuffer(), str.GetOffset(), str.GetLength()))
        {
            value = default(DateTime);
            return false;
        }
        DateTime dateTime = DateTimeConversion.CreateDateTime(parser);
        switch (parser.Zone)
        {
            case OffsetKind.Utc:
                dateTime = new DateTime(dateTime.Ticks, DateTimeKind.Utc);
                break;
            // West of UTC means the clock is behind, so UTC = clock + offset: 10:00-05:00 is 15:00
            // UTC.
            case OffsetKind.WestOfUtc:
                {
                    TimeSpan offset = new TimeSpan(parser.OffsetHours, parser.OffsetMinutes, 0);
                    long ticks = dateTime.Ticks + offset.Ticks;
                    // When adding the offset would pass MaxValue, the UTC step is skipped. The
                    // local offset is added directly to give local ticks, clamped to MaxValue, so
                    // the parse does not throw.
                    if (ticks <= DateTime.MaxValue.Ticks)
                    {
                        dateTime = new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
                    }
                    else
                    {
                        ticks += dateTime.GetLocalOffset().Ticks;
                        if (ticks > DateTime.MaxValue.Ticks)
                        {
                            ticks = DateTime.MaxValue.Ticks;
                        }
                        dateTime = new DateTime(ticks, DateTimeKind.Local);
                    }
                    break;
                }
            case OffsetKind.EastOfUtc:
                {
                    TimeSpan offset = new TimeSpan(parser.OffsetHours, parser.OffsetMinutes, 0);
                    // East of UTC gives UTC = clock - offset, so 10:00+02:00 is 08:00 UTC. Falling
                    // below MinValue is handled like the west overflow, clamping to MinValue.
                    long ticks = dateTime.Ticks - offset.Ticks;
                    if (ticks >= DateTime.MinValue.Ticks)
                    {
                        dateTime = new DateTime(ticks, DateTimeKind.Utc).ToLocalTime();
                    }
                    else
                    {
                        ticks += dateTime.GetLocalOffset().Ticks;
                        if (ticks < DateTime.MinValue.Ticks)
                        {
                            ticks = DateTime.MinValue.Ticks;
                        }
                        dateTime = new DateTime(ticks, DateTimeKind.Local);
                    }
                    break;
                }
        }
        value = DateTimeConversion.ConvertKind(dateTime, option);
        return true;
    }

    /// <summary>
    /// Unlike TryReadDateTime, keeps the parsed clock time and attaches the offset instead of
    /// converting. A missing designator takes the local zone's offset at that clock time.
    /// </summary>
    internal static bool TryReadDateTimeOffset(CharSegment str, out DateTimeOffset value)
    {
        IsoDateTimeParser parser = default(IsoDateTimeParser);
        if (!parser.Parse(str.GetBuffer(), str.GetOffset(), str.GetLength()))
        {
            value = default(DateTimeOffset);
            return false;
        }
        DateTime dateTime = DateTimeConversion.CreateDateTime(parser);
        TimeSpan timeSpan;
        switch (parser.Zone)
        {
            case OffsetKind.Utc:
                timeSpan = new TimeSpan(0L);
                break;
            case OffsetKind.WestOfUtc:
                // West offsets become negative TimeSpans: -05:30 gives hours -5 and minutes -30.
                timeSpan = new TimeSpan(-parser.OffsetHours, -parser.OffsetMinutes, 0);
                break;
            case OffsetKind.EastOfUtc:
                timeSpan = new TimeSpan(parser.OffsetHours, parser.OffsetMinutes, 0);
                break;
            default:
                timeSpan = TimeZoneInfo.Local.GetUtcOffset(dateTime);
                break;
        }
        // DateTimeOffset's constructor throws when the implied UTC time is outside the DateTime
        // range. That case is checked first and reported as a failed parse;
        // 0001-01-01T00:00+01:00, for example, gives negative UTC ticks.
        long num2 = dateTime.Ticks - timeSpan.Ticks;
        if (num2 < 0L || num2 > 3155378975999999999L)
        {
            value = default(DateTimeOffset);
            return false;
        }
        value = new DateTimeOffset(dateTime, timeSpan);
        return true;
    }

    /// <summary>
    /// The parser struct arrives by value, so resetting Hour here leaves the caller's copy
    /// unchanged.
    /// </summary>
    private static DateTime CreateDateTime(IsoDateTimeParser d)
    {
        bool flag;
        // Hour 24 means end of day. It is built as 00:00 and moved one day ahead, so
        // 2020-01-31T24:00 becomes 2020-02-01T00:00. Fraction is added as raw 100 ns ticks.
        if (d.Hour == 24)
        {
            flag = true;
            d.Hour = 0;
        }
        else
        {
            flag = false;
        }
        DateTime dateTime = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
        dateTime = dateTime.AddTicks(d.Fraction);
        if (flag)
        {
            dateTime = dateTime.AddDays(1.0);
        }
        return dateTime;
    }

    /// <summary>
    /// Picks a reader from the segment's shape. A leading '/', at least 9 chars and the resource
    /// prefix and suffix select the millisecond form; a leading digit, a 'T' at offset 10 and a
    /// length of 19 to 40 select the ISO reader. If neither matches, or the chosen reader fails,
    /// the exact parse runs when format is non-empty. An empty segment fails at once.
    /// </summary>
    internal static bool TryParseDateTime(CharSegment text, DateTimeZoneHandling dateTimeOption, string format, CultureInfo culture, out DateTime value)
    {
        if (text.GetLength() > 0)
        {
            int start = text.GetOffset();
            // The indexer is used with the buffer position from GetOffset. Because of
            // short-circuit evaluation, the length test runs before text[start + 10], keeping that
            // index inside the segment.
            if (text[start] == '/')
            {
                if (text.GetLength() >= 9 && StringMatcher.StartsWith(text, ResourceStringLoader.ResolveString(2017577520)) && StringMatcher.EndsWith(text, ResourceStringLoader.ResolveString(2017577533)) && DateTimeConversion.TryParseMicrosoftDateTime(text, dateTimeOption, out value))
                {
                    return true;
                }
            }
            else if (text.GetLength() >= 19 && text.GetLength() <= 40 && char.IsDigit(text[start]) && text[start + 10] == 'T' && DateTimeConversion.TryReadDateTime(text, dateTimeOption, out value))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(format) && DateTimeConversion.TryParseExactDateTime(text.ToString(), dateTimeOption, format, culture, out value))
            {
                return true;
            }
        }
        value = default(DateTime);
        return false;
    }

    /// <summary>
    /// Same dispatch for plain strings. The ISO branch uses DateTime.TryParseExact with a resource
    /// format and RoundtripKind instead of IsoDateTimeParser, then ConvertKind. The millisecond
    /// branch copies the string into a char array so it can reuse the segment reader.
    /// </summary>
    internal static bool TryParseDateTime(string text, DateTimeZoneHandling dateTimeOption, string format, CultureInfo culture, out DateTime value)
    {
        if (text.Length > 0)
        {
            if (text[0] == '/')
            {
                if (text.Length >= 9 && text.StartsWith(ResourceStringLoader.ResolveString(2017577520), StringComparison.Ordinal) && text.EndsWith(ResourceStringLoader.ResolveString(2017577533), StringComparison.Ordinal) && DateTimeConversion.TryParseMicrosoftDateTime(new CharSegment(text.ToCharArray(), 0, text.Length), dateTimeOption, out value))
                {
                    return true;
                }
            }
            else if (text.Length >= 19 && text.Length <= 40 && char.IsDigit(text[0]) && text[10] == 'T' && DateTime.TryParseExact(text, ResourceStringLoader.ResolveString(2017577510), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
            {
                value = DateTimeConversion.ConvertKind(value, dateTimeOption);
                return true;
            }
            if (!string.IsNullOrEmpty(format) && DateTimeConversion.TryParseExactDateTime(text, dateTimeOption, format, culture, out value))
            {
                return true;
            }
        }
        value = default(DateTime);
        return false;
    }

    /// <summary>
    /// DateTimeOffset counterpart of the segment dispatch; no zone handling is applied because the
    /// offset is kept.
    /// </summary>
    internal static bool TryParseDateTimeOffset(CharSegment text, string format, CultureInfo culture, out DateTimeOffset value)
    {
        if (text.GetLength() > 0)
        {
            int start = text.GetOffset();
            if (text[start] == '/')
            {
                if (text.GetLength() >= 9 && StringMatcher.StartsWith(text, ResourceStringLoader.ResolveString(2017577520)) && StringMatcher.EndsWith(text, ResourceStringLoader.ResolveString(2017577533)) && DateTimeConversion.TryParseMicrosoftDateTimeOffset(text, out value))
                {
                    return true;
                }
            }
            else if (text.GetLength() >= 19 && text.GetLength() <= 40 && char.IsDigit(text[start]) && text[start + 10] == 'T' && DateTimeConversion.TryReadDateTimeOffset(text, out value))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(format) && DateTimeConversion.TryParseExactDateTimeOffset(text.ToString(), format, culture, out value))
            {
                return true;
            }
        }
        value = default(DateTimeOffset);
        return false;
    }

    /// <summary>
    /// The ISO branch needs both a TryParseExact match with the resource format and a successful
    /// TryReadDateTimeOffset. The second call overwrites value, so the returned clock and offset
    /// come from TryReadDateTimeOffset.
    /// </summary>
    internal static bool TryParseDateTimeOffset(string text, string format, CultureInfo culture, out DateTimeOffset value)
    {
        if (text.Length > 0)
        {
            if (text[0] == '/')
            {
                if (text.Length >= 9 && text.StartsWith(ResourceStringLoader.ResolveString(2017577520), StringComparison.Ordinal) && text.EndsWith(ResourceStringLoader.ResolveString(2017577533), StringComparison.Ordinal) && DateTimeConversion.TryParseMicrosoftDateTimeOffset(new CharSegment(text.ToCharArray(), 0, text.Length), out value))
                {
                    return true;
                }
            }
            else if (text.Length >= 19 && text.Length <= 40 && char.IsDigit(text[0]) && text[10] == 'T' && DateTimeOffset.TryParseExact(text, ResourceStringLoader.ResolveString(2017577510), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value) && DateTimeConversion.TryReadDateTimeOffset(new CharSegment(text.ToCharArray(), 0, text.Length), out value))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(format) && DateTimeConversion.TryParseExactDateTimeOffset(text, format, culture, out value))
            {
                return true;
            }
        }
        value = default(DateTimeOffset);
        return false;
    }

    /// <summary>
    /// Splits the millisecond form into a count and an optional offset. The count starts at index
    /// 6. The search for '+' and then '-' begins at index 7, so a minus sign at the count's first
    /// position is not taken for an offset. When a sign is found, kind becomes Local and the offset
    /// is read from there. Otherwise the count ends two chars before the end of the segment.
    /// </summary>
    private static bool TryReadMicrosoftDate(CharSegment text, out long value, out TimeSpan offset, out DateTimeKind kind)
    {
        kind = DateTimeKind.Utc;
        int num = StringMatcher.IndexOf(text, '+', 7, text.GetLength() - 8);
        if (num == -1)
        {
            num = StringMatcher.IndexOf(text, '-', 7, text.GetLength() - 8);
        }
        if (num != -1)
        {
            kind = DateTimeKind.Local;
            if (!DateTimeConversion.TryReadOffset(text, num + text.GetOffset(), out offset))
            {
                value = 0L;
                return false;
            }
        }
        else
        {
            offset = TimeSpan.Zero;
            num = text.GetLength() - 2;
        }
        // The count runs from index 6 up to the sign or the suffix: a 13-digit count followed by
        // +0100 puts the sign at 19, giving length 19 - 6 = 13.
        return NumberParser.Int64TryParse(text.GetBuffer(), 6 + text.GetOffset(), num - 6, out value) == ParseResult.Success;
    }

    /// <summary>
    /// The count is always UTC-based. When an offset was present (Local kind), the value is
    /// converted to local time; only the offset's presence matters here, not its value. Utc stays
    /// as is, and then ConvertKind applies the caller's handling.
    /// </summary>
    private static bool TryParseMicrosoftDateTime(CharSegment text, DateTimeZoneHandling dateTimeOption, out DateTime value)
    {
        long milliseconds;
        TimeSpan timeSpan;
        DateTimeKind dateTimeKind;
        if (!DateTimeConversion.TryReadMicrosoftDate(text, out milliseconds, out timeSpan, out dateTimeKind))
        {
            value = default(DateTime);
            return false;
        }
        DateTime timeUtc = DateTimeConversion.FromUnixMilliseconds(milliseconds);
        switch (dateTimeKind)
        {
            case DateTimeKind.Unspecified:
                value = DateTime.SpecifyKind(timeUtc.ToLocalTime(), DateTimeKind.Unspecified);
                break;
            case DateTimeKind.Local:
                value = timeUtc.ToLocalTime();
                break;
            default:
                value = timeUtc;
                break;
        }
        value = DateTimeConversion.ConvertKind(value, dateTimeOption);
        return true;
    }

    /// <summary>
    /// RoundtripKind keeps a Z or an offset in the text as Utc or Local kind, so ConvertKind sees
    /// the real kind.
    /// </summary>
    private static bool TryParseExactDateTime(string s, DateTimeZoneHandling dateTimeOption, string format, CultureInfo culture, out DateTime value)
    {
        DateTime utcTime;
        if (DateTime.TryParseExact(s, format, culture, DateTimeStyles.RoundtripKind, out utcTime))
        {
            utcTime = DateTimeConversion.ConvertKind(utcTime, dateTimeOption);
            value = utcTime;
            return true;
        }
        value = default(DateTime);
        return false;
    }

    /// <summary>
    /// Keeps the offset: the UTC instant plus the offset gives the clock ticks, so 0 ms with +01:00
    /// yields 1970-01-01T01:00+01:00. Without an offset, TimeSpan.Zero gives a UTC value.
    /// </summary>
    private static bool TryParseMicrosoftDateTimeOffset(CharSegment text, out DateTimeOffset value)
    {
        long milliseconds;
        TimeSpan offset;
        DateTimeKind dateTimeKind;
        if (!DateTimeConversion.TryReadMicrosoftDate(text, out milliseconds, out offset, out dateTimeKind))
        {
            value = default(DateTimeOffset);
            return false;
        }
        value = new DateTimeOffset(DateTimeConversion.FromUnixMilliseconds(milliseconds).Add(offset).Ticks, offset);
        return true;
    }

    private static bool TryParseExactDateTimeOffset(string s, string format, CultureInfo culture, out DateTimeOffset value)
    {
        DateTimeOffset utcTime;
        if (DateTimeOffset.TryParseExact(s, format, culture, DateTimeStyles.RoundtripKind, out utcTime))
        {
            value = utcTime;
            return true;
        }
        value = default(DateTimeOffset);
        return false;
    }

    /// <summary>
    /// Reads a sign and two hour digits. Two minute digits are read directly after the hours, with
    /// no colon, when the segment length minus offsetStart exceeds 5. Any sign other than '-'
    /// counts as positive. '-' negates the whole span, so -0130 is -1:30, not -1:00 plus 0:30.
    /// </summary>
    private static bool TryReadOffset(CharSegment data, int offsetStart, out TimeSpan offset)
    {
        bool flag = data[offsetStart] == '-';
        int num;
        if (NumberParser.Int32TryParse(data.GetBuffer(), offsetStart + 1, 2, out num) != ParseResult.Success)
        {
            offset = default(TimeSpan);
            return false;
        }
        int num2 = 0;
        if (data.GetLength() - offsetStart > 5 && NumberParser.Int32TryParse(data.GetBuffer(), offsetStart + 3, 2, out num2) != ParseResult.Success)
        {
            offset = default(TimeSpan);
            return false;
        }
        offset = TimeSpan.FromHours(num) + TimeSpan.FromMinutes(num2);
        if (flag)
        {
            offset = offset.Negate();
        }
        return true;
    }

    /// <summary>
    /// Without a format, fills a 64-char buffer using the value's own kind and the local offset.
    /// With a format, the work goes to DateTime.ToString with the given culture.
    /// </summary>
    internal static void WriteDateTime(TextWriter writer, DateTime value, DateFormatMode formatMode, string format, CultureInfo culture)
    {
        if (string.IsNullOrEmpty(format))
        {
            char[] array = new char[64];
            int num = DateTimeConversion.FormatDateTime(array, 0, value, null, value.Kind, formatMode);
            writer.Write(array, 0, num);
            return;
        }
        writer.Write(value.ToString(format, culture));
    }

    /// <summary>
    /// Writes into chars from start and returns the index after the last char written; the caller
    /// must size the buffer. In the millisecond form the value is first moved to UTC using
    /// initialOffset or the local offset, then the 7-char prefix, the count, an optional offset and
    /// the 3-char suffix are written. In ISO form, Utc appends Z, Local appends the offset, and
    /// Unspecified gets nothing.
    /// </summary>
    internal static int FormatDateTime(char[] chars, int start, DateTime value, TimeSpan? initialOffset, DateTimeKind kind, DateFormatMode formatMode)
    {
        int num = start;
        if (formatMode == DateFormatMode.Microsoft)
        {
            TimeSpan ts = initialOffset ?? value.GetLocalOffset();
            long milliseconds = DateTimeConversion.ToUnixMilliseconds(value, ts);
            ResourceStringLoader.ResolveString(2017577481).CopyTo(0, chars, num, 7);
            num += 7;
            string text = milliseconds.ToString(CultureInfo.InvariantCulture);
            text.CopyTo(0, chars, num, text.Length);
            num += text.Length;
            switch (kind)
            {
                case DateTimeKind.Unspecified:
                    // Unspecified values carry the offset too, except MinValue and MaxValue, whose
                    // ticks ToUniversalTicks did not shift.
                    if (value != DateTime.MaxValue && value != DateTime.MinValue)
                    {
                        num = DateTimeConversion.FormatOffset(chars, num, ts, formatMode);
                    }
                    break;
                case DateTimeKind.Local:
                    num = DateTimeConversion.FormatOffset(chars, num, ts, formatMode);
                    break;
            }
            ResourceStringLoader.ResolveString(2017577591).CopyTo(0, chars, num, 3);
            num += 3;
        }
        else
        {
            num = DateTimeConversion.FormatIsoDateTime(chars, num, value);
            if (kind != DateTimeKind.Utc)
            {
                if (kind == DateTimeKind.Local)
                {
                    num = DateTimeConversion.FormatOffset(chars, num, initialOffset ?? value.GetLocalOffset(), formatMode);
                }
            }
            else
            {
                chars[num++] = 'Z';
            }
        }
        return num;
    }

    /// <summary>
    /// Writes yyyy-MM-ddTHH:mm:ss, and only when sub-second ticks are non-zero, a dot with up to
    /// seven digits and the trailing zeros removed. It returns start + 19 or more. Year, month and
    /// day come from GetDateParts.
    /// </summary>
    internal static int FormatIsoDateTime(char[] chars, int start, DateTime value)
    {
        int num = start;
        int num3;
        int num4;
        int num5;
        DateTimeConversion.GetDateParts(value, out num3, out num4, out num5);
        DateTimeConversion.CopyDigits(chars, num, num3, 4);
        chars[num + 4] = '-';
        DateTimeConversion.CopyDigits(chars, num + 5, num4, 2);
        chars[num + 7] = '-';
        DateTimeConversion.CopyDigits(chars, num + 8, num5, 2);
        chars[num + 10] = 'T';
        DateTimeConversion.CopyDigits(chars, num + 11, value.Hour, 2);
        chars[num + 13] = ':';
        DateTimeConversion.CopyDigits(chars, num + 14, value.Minute, 2);
        chars[num + 16] = ':';
        DateTimeConversion.CopyDigits(chars, num + 17, value.Second, 2);
        // Ticks modulo 10^7 are the 100 ns units within the second. For 1234500, the two trailing
        // zeros are dropped, leaving 12345 over 5 digits. That is written as .12345, and the
        // length grows by 6.
        int num2 = (int)(value.Ticks % 10000000L);
        int num6 = 19;
        if (num2 != 0)
        {
            int num7 = 7;
            while (num2 % 10 == 0)
            {
                num7--;
                num2 /= 10;
            }
            chars[num + 19] = '.';
            DateTimeConversion.CopyDigits(chars, num + 20, num2, num7);
            num6 += num7 + 1;
        }
        num += num6;
        return num;
    }

    /// <summary>
    /// Fills exactly digits chars, right to left, from value % 10. Short values are zero-padded (7
    /// in 2 digits becomes "07"), and digits beyond the width are dropped. Adding 48 maps 0–9 to
    /// '0'–'9'.
    /// </summary>
    private static void CopyDigits(char[] chars, int start, int value, int digits)
    {
        while (digits-- != 0)
        {
            chars[start + digits] = Convert.ToChar(value % 10 + 48);
            value /= 10;
        }
    }

    /// <summary>
    /// The sign comes from the whole offset and the digits from the absolute hours and minutes, so
    /// -00:30 still prints '-'. Iso mode puts a colon between hours and minutes (+05:30); the
    /// millisecond form does not (+0530).
    /// </summary>
    internal static int FormatOffset(char[] chars, int start, TimeSpan offset, DateFormatMode formatMode)
    {
        int num = start;
        chars[num++] = ((offset.Ticks >= 0L) ? '+' : '-');
        int num2 = Math.Abs(offset.Hours);
        DateTimeConversion.CopyDigits(chars, num, num2, 2);
        num += 2;
        if (formatMode == DateFormatMode.Iso)
        {
            chars[num++] = ':';
        }
        int num3 = Math.Abs(offset.Minutes);
        DateTimeConversion.CopyDigits(chars, num, num3, 2);
        num += 2;
        return num;
    }

    /// <summary>
    /// Iso writes the offset's own clock time with that offset. The millisecond form starts from
    /// UtcDateTime, which ToUniversalTicks leaves unshifted because its kind is Utc. Passing Local
    /// makes FormatDateTime write the offset in both modes.
    /// </summary>
    internal static void WriteDateTimeOffset(TextWriter writer, DateTimeOffset value, DateFormatMode formatMode, string format, CultureInfo culture)
    {
        if (string.IsNullOrEmpty(format))
        {
            char[] array = new char[64];
            int num = DateTimeConversion.FormatDateTime(array, 0, (formatMode == DateFormatMode.Iso) ? value.DateTime : value.UtcDateTime, new TimeSpan?(value.Offset), DateTimeKind.Local, formatMode);
            writer.Write(array, 0, num);
            return;
        }
        writer.Write(value.ToString(format, culture));
    }

    /// <summary>
    /// Civil date from ticks by Gregorian cycle arithmetic: days since 0001-01-01 are split into
    /// 400-year (146097 days), 100-year (36524), 4-year (1461) and single-year (365) blocks.
    /// </summary>
    private static void GetDateParts(DateTime d, out int year, out int month, out int day)
    {
        int num = (int)(d.Ticks / 864000000000L);
        int num2 = num / 146097;
        num -= num2 * 146097;
        int num3 = num / 36524;
        // The last day of a 400-year cycle gives 4 here, and clamping to 3 keeps it in the fourth
        // century, which is one day longer. num5 below is clamped to 3 for the same reason, so the
        // leap day at the end of a 4-year block stays in its fourth year.
        if (num3 == 4)
        {
            num3 = 3;
        }
        num -= num3 * 36524;
        int num4 = num / 1461;
        num -= num4 * 1461;
        int num5 = num / 365;
        if (num5 == 4)
        {
            num5 = 3;
        }
        year = num2 * 400 + num3 * 100 + num4 * 4 + num5 + 1;
        num -= num5 * 365;
        // A leap year is the fourth year of its 4-year block, unless that block holds the century
        // year (num4 24); in that case it is a leap year only in the fourth century, which gives
        // years divisible by 400.
        int[] s = (num5 == 3 && (num4 != 24 || num3 == 3)) ? DateTimeConversion.DaysToMonth366 : DateTimeConversion.DaysToMonth365;
        // Day-of-year / 64 never passes the true month, since each month starts within 31 days per
        // month. For day-of-year 40, the scan passes 0 and 31 and stops at 59, giving month 2 and
        // day 40 - 31 + 1 = 10.
        int num6 = num >> 6;
        while (num >= s[num6])
        {
            num6++;
        }
        month = num6;
        day = num - s[num6 - 1] + 1;
    }
}
