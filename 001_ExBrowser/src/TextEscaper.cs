/*
 * Writes strings with special characters replaced by escape sequences, in a synchronous form and a
 * task-based asynchronous form. Three 128-entry lookup tables, built once in the static
 * constructor, mark which ASCII characters need escaping for apostrophe-quoted, double-quoted and
 * HTML-safe output, and SelectEscapeFlags picks one. Both writers first call FindFirstEscapeIndex
 * and write the text unchanged if nothing needs escaping. Otherwise they copy unescaped runs
 * through a reused char buffer and emit each escape between the runs.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

internal static class TextEscaper
{
	internal static readonly bool[] ApostropheEscapes;

	internal static readonly bool[] DoubleQuoteEscapes;

	internal static readonly bool[] HtmlEscapes;

	static TextEscaper()
	{

		// Each table covers codes 0–127. A char at or above 128 is never looked up in a table and
		// is handled by explicit checks in the writers.
		ApostropheEscapes = new bool[128];
		DoubleQuoteEscapes = new bool[128];
		HtmlEscapes = new bool[128];
		IList<char> commonChars = new List<char>();
		commonChars.Add('\n');
		commonChars.Add('\r');
		commonChars.Add('\t');
		commonChars.Add('\\');
		commonChars.Add('\f');
		commonChars.Add('\b');
		// Codes 0–31 include the named control characters added above, so the list holds
		// duplicates, which the Union calls below remove.
		for (int i = 0; i < 32; i++)
		{
			commonChars.Add((char)i);
		}
		char[] array = commonChars.Union(new char[1] { '\'' }).ToArray();
		foreach (char ch in array)
		{
			ApostropheEscapes[ch] = true;
		}
		char[] array2 = commonChars.Union(new char[1] { '"' }).ToArray();
		foreach (char ch2 in array2)
		{
			DoubleQuoteEscapes[ch2] = true;
		}
		// The HTML table marks both quote characters as well as <, > and &, so it does not depend
		// on the quote char.
		char[] array3 = commonChars.Union(new char[5] { '"', '\'', '<', '>', '&' }).ToArray();
		foreach (char ch3 in array3)
		{
			HtmlEscapes[ch3] = true;
		}
	}

	[NotNull]
	public static bool[] SelectEscapeFlags(StringEscapeHandling mode, char quoteChar)
	{
		// EscapeHtml takes precedence over quoteChar, and any quote other than '"' gets the
		// apostrophe table. For example, Default mode with quoteChar '\'' selects
		// ApostropheEscapes.
		if (mode == StringEscapeHandling.EscapeHtml)
		{
			return HtmlEscapes;
		}
		if (quoteChar == '"')
		{
			return DoubleQuoteEscapes;
		}
		return ApostropheEscapes;
	}

	[ContractAnnotation("value:null => false")]
	public static bool NeedsEscape(string value, [NotNull] bool[] escapeFlags)
	{
		if (value == null)
		{
			return false;
		}
		foreach (char c in value)
		{
			// Any char at or above the table length counts as needing an escape here, unlike
			// FindFirstEscapeIndex, which skips most non-ASCII characters outside EscapeNonAscii
			// mode. For example, "é" returns true here.
			if (c >= escapeFlags.Length || escapeFlags[c])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// buffer is passed by ref because it may be replaced by a larger array from bufferPool, and
	/// the caller keeps whatever array is left in it.
	/// </summary>
	public static void WriteEscaped([NotNull] TextWriter writer, string text, char quoteChar, bool appendDelimiters, [NotNull] bool[] escapeFlags, StringEscapeHandling mode, IArrayPool<char> bufferPool, ref char[] buffer)
	{
		if (appendDelimiters)
		{
			writer.Write(quoteChar);
		}
		// Null or empty text yields only the two delimiters (for example "" when quoteChar is
		// '"'), or nothing at all without delimiters.
		if (string.IsNullOrEmpty(text))
		{
			if (appendDelimiters)
			{
				writer.Write(quoteChar);
			}
			return;
		}
		int start = FindFirstEscapeIndex(text, escapeFlags, mode);
		if (start == -1)
		{
			writer.Write(text);
		}
		else
		{
			// The unescaped prefix before the first escape is copied into buffer and written in
			// one call, after buffer has grown to at least start chars.
			if (start != 0)
			{
				if (buffer == null || buffer.Length < start)
				{
					buffer = CharBufferHelper.ReturnAndRentBuffer(bufferPool, start, buffer);
				}
				text.CopyTo(0, buffer, 0, start);
				writer.Write(buffer, 0, start);
			}
			// From here, start marks the beginning of the pending unescaped run. Each escape
			// flushes text[start..i) and then moves start past i.
			for (int i = start; i < text.Length; i++)
			{
				char c = text[i];
				if (c < escapeFlags.Length && !escapeFlags[c])
				{
					continue;
				}
				string escaped;
				switch (c)
				{
				case '\t':
					escaped = "&#x9;";
					break;
				case '\n':
					escaped = "&#xA;";
					break;
				case '\r':
					escaped = "&#xD;";
					break;
				case '\f':
					escaped = "&#x0C;";
					break;
				case '\b':
					escaped = "&#x8;";
					break;
				case '\\':
					escaped = "&#x5C;";
					break;
				case '\u0085':
					escaped = "&#x85;";
					break;
				case '\u2028':
					escaped = "&#x2028;";
					break;
				case '\u2029':
					escaped = "&#x2029;";
					break;
				default:
					// Other characters at or above 128 are escaped only in EscapeNonAscii mode. Otherwise
					// escaped stays null and the character stays in the pending run.
					if (c < escapeFlags.Length || mode == StringEscapeHandling.EscapeNonAscii)
					{
						// In EscapeHtml mode the quotes take the six-character path, like <, > and &.
						if (c == '\'' && mode != StringEscapeHandling.EscapeHtml)
						{
							escaped = "&#39;";
						}
						else if (c == '"' && mode != StringEscapeHandling.EscapeHtml)
						{
							escaped = "&#x22;";
						}
						else
						{
							if (buffer == null || buffer.Length < 6)
							{
								buffer = CharBufferHelper.ReturnAndRentBuffer(bufferPool, 6, buffer);
							}
							TextHelpers.WriteUnicodeEscape(c, buffer);
							// TEMPSTR is a sentinel meaning the six-char escape is held in
							// buffer[0..6) rather than in escaped.
							escaped = "TEMPSTR";
						}
					}
					else
					{
						escaped = null;
					}
					break;
				}
				if (escaped == null)
				{
					continue;
				}
				bool isUnicodeEscape = string.Equals(escaped, "TEMPSTR");
				if (i > start)
				{
					// After a unicode escape, the pending run is copied behind it at offset 6, so
					// length counts both. For example, start 2 and i 5 give length 9, and the run
					// is written from buffer[6..9).
					int length = i - start + (isUnicodeEscape ? 6 : 0);
					int offset = (isUnicodeEscape ? 6 : 0);
					if (buffer == null || buffer.Length < length)
					{
						// The six escape chars are copied into the new buffer before the old
						// buffer is returned to the pool, so the escape survives the swap.
						char[] newBuffer = CharBufferHelper.RentBuffer(bufferPool, length);
						if (isUnicodeEscape)
						{
							Array.Copy(buffer, newBuffer, 6);
						}
						CharBufferHelper.ReturnBuffer(bufferPool, buffer);
						buffer = newBuffer;
					}
					text.CopyTo(start, buffer, offset, length - offset);
					writer.Write(buffer, offset, length - offset);
				}
				// start moves past i before the escape is written, so the escaped character itself
				// is never copied as part of a later run.
				start = i + 1;
				if (!isUnicodeEscape)
				{
					writer.Write(escaped);
				}
				else
				{
					writer.Write(buffer, 0, 6);
				}
			}
			// Flushes the run after the last escape. For "a\nbc", the first escape is at 1, "a"
			// and "&#xA;" are written, and then the tail "bc" is written with remaining 2.
			int remaining = text.Length - start;
			if (remaining > 0)
			{
				if (buffer == null || buffer.Length < remaining)
				{
					buffer = CharBufferHelper.ReturnAndRentBuffer(bufferPool, remaining, buffer);
				}
				text.CopyTo(start, buffer, 0, remaining);
				writer.Write(buffer, 0, remaining);
			}
		}
		if (appendDelimiters)
		{
			writer.Write(quoteChar);
		}
	}

	[NotNull]
	public static string EscapeToString(string text, char quoteChar, bool appendDelimiters, StringEscapeHandling mode)
	{
		bool[] escapeFlags = SelectEscapeFlags(mode, quoteChar);
		// The writer starts with the text length as capacity, or 16 for null text. buffer starts
		// null, so a char array is obtained only when the text needs it.
		using (StringWriter stringWriter = TextHelpers.CreateStringWriter(text?.Length ?? 16))
		{
			char[] buffer = null;
			WriteEscaped(stringWriter, text, quoteChar, appendDelimiters, escapeFlags, mode, null, ref buffer);
			return stringWriter.ToString();
		}
	}

	private static int FindFirstEscapeIndex([NotNull] string text, [NotNull] bool[] escapeFlags, StringEscapeHandling mode)
	{
		// Returns the index of the first character needing an escape, or -1. ASCII chars use the
		// table. Of the others, U+0085, U+2028 and U+2029 always count, and any other counts only
		// in EscapeNonAscii mode.
		for (int index = 0; index != text.Length; index++)
		{
			char c = text[index];
			if (c < escapeFlags.Length)
			{
				if (escapeFlags[c])
				{
					return index;
				}
				continue;
			}
			switch (c)
			{
			default:
				if (c != '\u2029' && mode != StringEscapeHandling.EscapeNonAscii)
				{
					continue;
				}
				break;
			case '\u0085':
			case '\u2028':
				break;
			}
			return index;
		}
		return -1;
	}

	[NotNull]
	public static Task WriteEscapedAsync([NotNull] TextWriter writer, string text, char quoteChar, bool appendDelimiters, [NotNull] bool[] escapeFlags, StringEscapeHandling mode, BufferedJsonTextWriter pool, char[] buffer, CancellationToken token)
	{
		// A token that is already cancelled yields a cancelled task before anything is written.
		if (token.IsCancellationRequested)
		{
			return TaskExtensions.CreateCanceledTask(token);
		}
		// With delimiters, WriteQuotedContent does the work and handles empty text itself by
		// writing only the two quotes.
		if (appendDelimiters)
		{
			return WriteQuotedContent(writer, text, quoteChar, escapeFlags, mode, pool, buffer, token);
		}
		if (string.IsNullOrEmpty(text))
		{
			// Empty text without delimiters writes nothing. The result is a cancelled task if the
			// token has fired, otherwise TaskExtensions.ZeroDelayTask.
			return TaskExtensions.ToCanceledTask(token) ?? TaskExtensions.ZeroDelayTask;
		}
		return WriteEscapedContent(writer, text, escapeFlags, mode, pool, buffer, token);
	}

	private static Task WriteQuotedContent(TextWriter writer, string text, char quoteChar, bool[] escapeFlags, StringEscapeHandling mode, BufferedJsonTextWriter pool, char[] buffer, CancellationToken token)
	{
		// Stays synchronous while each write succeeds at once. When one does not, the rest moves
		// into an async continuation that keeps the order opening quote, content, closing quote.
		Task task = TaskExtensions.WriteOrCancel(writer, quoteChar, token);
		if (!TaskExtensions.IsSuccessful(task))
		{
			return WriteQuotedContentAfter(task, writer, text, quoteChar, escapeFlags, mode, pool, buffer, token);
		}
		if (!string.IsNullOrEmpty(text))
		{
			task = WriteEscapedContent(writer, text, escapeFlags, mode, pool, buffer, token);
			if (TaskExtensions.IsSuccessful(task))
			{
				return TaskExtensions.WriteOrCancel(writer, quoteChar, token);
			}
		}
		// Reached for empty text or for a content write that is pending or unsuccessful. The
		// closing quote is written only after that task finishes.
		return WriteCharAfterTask(task, writer, quoteChar, token);
	}

	private static async Task WriteQuotedContentAfter(Task previousTask, TextWriter writer, string text, char quoteChar, bool[] escapeFlags, StringEscapeHandling mode, BufferedJsonTextWriter pool, char[] buffer, CancellationToken token)
	{
		await previousTask.ConfigureAwait(false);
		if (!string.IsNullOrEmpty(text))
		{
			await WriteEscapedContent(writer, text, escapeFlags, mode, pool, buffer, token).ConfigureAwait(false);
		}
		await writer.WriteAsync(quoteChar).ConfigureAwait(false);
	}

	public static async Task WriteCharAfterTask(Task previousTask, TextWriter writer, char character, CancellationToken token)
	{
		await previousTask.ConfigureAwait(false);
		await TaskExtensions.WriteOrCancel(writer, character, token).ConfigureAwait(false);
	}

	private static Task WriteEscapedContent([NotNull] TextWriter writer, string text, [NotNull] bool[] escapeFlags, StringEscapeHandling mode, BufferedJsonTextWriter pool, char[] buffer, CancellationToken token)
	{
		int start = FindFirstEscapeIndex(text, escapeFlags, mode);
		if (start != -1)
		{
			return WriteEscapedFrom(writer, text, start, escapeFlags, mode, pool, buffer, token);
		}
		return TaskExtensions.WriteOrCancel(writer, text, token);
	}

	/// <summary>
	/// Async counterpart of the loop in WriteEscaped. Buffers come from pool.EnsureWriteBuffer
	/// instead of being handed back by ref, and isUnicodeEscape replaces the TEMPSTR sentinel and
	/// is reset after each six-char write.
	/// </summary>
	private static async Task WriteEscapedFrom([NotNull] TextWriter writer, [NotNull] string text, int start, [NotNull] bool[] escapeFlags, StringEscapeHandling mode, [NotNull] BufferedJsonTextWriter pool, char[] buffer, CancellationToken token)
	{
		if (buffer == null || buffer.Length < start)
		{
			buffer = pool.EnsureWriteBuffer(start, 6);
		}
		if (start != 0)
		{
			text.CopyTo(0, buffer, 0, start);
			await TaskExtensions.WriteOrCancel(writer, buffer, 0, start, token).ConfigureAwait(false);
		}
		bool isUnicodeEscape = false;
		string escaped = null;
		for (int i = start; i < text.Length; i++)
		{
			char c = text[i];
			if (c < escapeFlags.Length && !escapeFlags[c])
			{
				continue;
			}
			switch (c)
			{
			case '\t':
				escaped = "&#x9;";
				break;
			case '\n':
				escaped = "&#xA;";
				break;
			case '\r':
				escaped = "&#xD;";
				break;
			case '\f':
				escaped = "&#x0C;";
				break;
			case '\b':
				escaped = "&#x8;";
				break;
			case '\\':
				escaped = "&#x5C;";
				break;
			case '\u0085':
				escaped = "&#x85;";
				break;
			case '\u2028':
				escaped = "&#x2028;";
				break;
			case '\u2029':
				escaped = "&#x2029;";
				break;
			default:
				// Non-ASCII characters other than the three separators stay in the pending run
				// unless the mode is EscapeNonAscii.
				if (c >= escapeFlags.Length && mode != StringEscapeHandling.EscapeNonAscii)
				{
					continue;
				}
				if (c == '\'' && mode != StringEscapeHandling.EscapeHtml)
				{
					escaped = "&#39;";
				}
				else if (c == '"' && mode != StringEscapeHandling.EscapeHtml)
				{
					escaped = "&#x22;";
				}
				else
				{
					if (buffer.Length < 6)
					{
						buffer = pool.EnsureWriteBuffer(6, 0);
					}
					TextHelpers.WriteUnicodeEscape(c, buffer);
					isUnicodeEscape = true;
				}
				break;
			}
			// As in WriteEscaped, a run that follows a unicode escape is copied at offset 6, so
			// the escape in buffer[0..6) stays intact until it is written.
			if (i > start)
			{
				int length = i - start + (isUnicodeEscape ? 6 : 0);
				int offset = (isUnicodeEscape ? 6 : 0);
				if (buffer.Length < length)
				{
					buffer = pool.EnsureWriteBuffer(length, 6);
				}
				text.CopyTo(start, buffer, offset, length - offset);
				await TaskExtensions.WriteOrCancel(writer, buffer, offset, length - offset, token).ConfigureAwait(false);
			}
			start = i + 1;
			if (!isUnicodeEscape)
			{
				await TaskExtensions.WriteOrCancel(writer, escaped, token).ConfigureAwait(false);
			}
			else
			{
				await TaskExtensions.WriteOrCancel(writer, buffer, 0, 6, token).ConfigureAwait(false);
				isUnicodeEscape = false;
			}
		}
		// Writes whatever follows the last escaped character, or nothing if that character ended
		// the text.
		int remaining = text.Length - start;
		if (remaining != 0)
		{
			if (buffer.Length < remaining)
			{
				buffer = pool.EnsureWriteBuffer(remaining, 0);
			}
			text.CopyTo(start, buffer, 0, remaining);
			await TaskExtensions.WriteOrCancel(writer, buffer, 0, remaining, token).ConfigureAwait(false);
		}
	}
}
