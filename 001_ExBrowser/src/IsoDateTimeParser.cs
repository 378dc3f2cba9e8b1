using System;

/// <summary>
/// Parses a fixed-layout "yyyy-MM-ddTHH:mm:ss[.fraction][zone]" from a slice of a char array
/// without throwing. Fields are filled as parsing proceeds, so after a false return they may hold
/// partial values.
/// </summary>
internal struct IsoDateTimeParser
{
	public int Year;
	public int Month;
	public int Day;
	public int Hour;
	public int Minute;
	public int Second;
	public int Fraction;
	public int OffsetHours;
	public int OffsetMinutes;
	public OffsetKind Zone;

	private char[] _text;
	private int _end;

	private static readonly int[] Power10 = new int[] { -1, 10, 100, 1000, 10000, 100000, 1000000 };
	private static readonly int FirstDash = 4;
	private static readonly int MonthStart = 5;
	private static readonly int SecondDash = 7;
	private static readonly int DayStart = 8;
	private static readonly int TimeSeparator = 10;
	/// <summary>
	/// These time offsets count from the start of the time part, not from the start of the text.
	/// </summary>
	private static readonly int TimeStart = 11;
	private static readonly int FirstColon = 2;
	private static readonly int MinuteStart = 3;
	private static readonly int SecondColon = 5;
	private static readonly int SecondStart = 6;
	private static readonly int TimeLength = 8;
	private static readonly int OffsetHourStart = 1;
	private static readonly int OffsetLength = 3;

	public bool Parse(char[] text, int startIndex, int length)
	{
		_text = text;
		// _end is exclusive. Every helper checks against it, so no read goes past startIndex +
		// length even when the array is longer.
		_end = startIndex + length;
		if (ParseDate(startIndex) && ParseChar(TimeSeparator + startIndex, 'T') && ParseTimeAndZone(TimeStart + startIndex)) {
			return true;
		}
		return false;
	}

	private bool ParseDate(int start)
	{
		// Year is checked to be at least 1, and Month to lie in 1..12, before DateTime.DaysInMonth
		// runs, because that call throws on a year or month outside its range instead of returning
		// false.
		return Parse4Digit(start, out Year)
			&& 1 <= Year
			&& ParseChar(start + FirstDash, '-')
			&& Parse2Digit(start + MonthStart, out Month)
			&& 1 <= Month
			&& Month <= 12
			&& ParseChar(start + SecondDash, '-')
			&& Parse2Digit(start + DayStart, out Day)
			&& 1 <= Day
			&& Day <= DateTime.DaysInMonth(Year, Month);
	}

	private bool ParseTimeAndZone(int start)
	{
		return ParseTime(ref start) && ParseZone(start);
	}

	private bool ParseTime(ref int start)
	{
		// Hour 24 is accepted only as the end-of-day form 24:00:00. Below, a non-zero fraction is
		// also rejected for it.
		if (!Parse2Digit(start, out Hour)
			|| Hour > 24
			|| !ParseChar(start + FirstColon, ':')
			|| !Parse2Digit(start + MinuteStart, out Minute)
			|| Minute >= 60
			|| !ParseChar(start + SecondColon, ':')
			|| !Parse2Digit(start + SecondStart, out Second)
			|| Second >= 60
			|| Hour == 24 && (Minute != 0 || Second != 0)) {
			return false;
		}
		start += TimeLength;
		if (ParseChar(start, '.')) {
			Fraction = 0;
			int digitCount = 0;
			// The pre-increment steps past the '.' first. At most seven digits are read, so
			// Fraction counts 100-nanosecond ticks. After the loop, start sits on the first
			// character after the digits that were taken.
			while (++start < _end && digitCount < 7) {
				int digit = _text[start] - '0';
				if (digit < 0 || digit > 9) {
					break;
				}
				Fraction = Fraction * 10 + digit;
				digitCount++;
			}
			if (digitCount < 7) {
				if (digitCount == 0) {
					return false;
				}
				// Shorter fractions are scaled up to seven digits. For example, ".5" gives 5 *
				// Power10[6] = 5000000 ticks (0.5 s), and ".123" gives 123 * 10000 = 1230000
				// ticks.
				Fraction *= Power10[7 - digitCount];
			}
			if (Hour == 24 && Fraction != 0) {
				return false;
			}
		}
		return true;
	}

	private bool ParseZone(int start)
	{
		if (start < _end) {
			char ch = _text[start];
			if (ch == 'Z' || ch == 'z') {
				Zone = OffsetKind.Utc;
				start++;
			} else {
				if (start + 2 < _end && Parse2Digit(start + OffsetHourStart, out OffsetHours) && OffsetHours <= 99) {
					if (ch == '+') {
						Zone = OffsetKind.LocalEastOfUtc;
						start += OffsetLength;
					} else if (ch == '-') {
						Zone = OffsetKind.LocalWestOfUtc;
						start += OffsetLength;
					}
				}
				if (start < _end) {
					if (ParseChar(start, ':')) {
						start++;
						if (start + 1 < _end && Parse2Digit(start, out OffsetMinutes) && OffsetMinutes <= 99) {
							start += 2;
						}
					} else if (start + 1 < _end && Parse2Digit(start, out OffsetMinutes) && OffsetMinutes <= 99) {
						start += 2;
					}
				}
			}
		}
		// The zone part must use up the rest of the slice exactly, so any trailing character fails
		// the whole parse. With no zone, Zone keeps its default.
		return start == _end;
	}

	private bool Parse4Digit(int start, out int num)
	{
		if (start + 3 < _end) {
			// Subtracting '0' maps any non-digit character outside 0..9, which the range check
			// below rejects.
			int digit1 = _text[start] - '0';
			int digit2 = _text[start + 1] - '0';
			int digit3 = _text[start + 2] - '0';
			int digit4 = _text[start + 3] - '0';
			if (0 <= digit1 && digit1 < 10 && 0 <= digit2 && digit2 < 10 && 0 <= digit3 && digit3 < 10 && 0 <= digit4 && digit4 < 10) {
				num = ((digit1 * 10 + digit2) * 10 + digit3) * 10 + digit4;
				return true;
			}
		}
		num = 0;
		return false;
	}

	private bool Parse2Digit(int start, out int num)
	{
		if (start + 1 < _end) {
			int digit1 = _text[start] - '0';
			int digit2 = _text[start + 1] - '0';
			if (0 <= digit1 && digit1 < 10 && 0 <= digit2 && digit2 < 10) {
				num = digit1 * 10 + digit2;
				return true;
			}
		}
		num = 0;
		return false;
	}

	private bool ParseChar(int start, char ch)
	{
		return start < _end && _text[start] == ch;
	}
}
