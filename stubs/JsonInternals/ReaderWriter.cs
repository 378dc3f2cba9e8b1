// Stand-in for Json.NET's internal reader and writer helpers, exception factories and delegate types
// that 001_ExBrowser's files call (NuGet's Newtonsoft.Json keeps them internal). They hand on to
// Newtonsoft.Json's public reader, writer and exceptions. Only the members those files use.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

internal delegate TResult FastInvoker<T, TResult>(T target, params object[] args);

internal delegate T CompiledInvoker<T>(params object[] args);

internal static class JsonReaderExtensions
{
    /// <summary>Reads the next token; running out of input is an error.</summary>
    public static void ReadAndAssert(this JsonReader reader)
    {
        if (!reader.Read())
        {
            throw ReaderException.Create(reader, "Unexpected end when reading JSON.");
        }
    }

    public static async Task ReadAndAssertAsync(this JsonReader reader, CancellationToken cancellationToken)
    {
        if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
        {
            throw ReaderException.Create(reader, "Unexpected end when reading JSON.");
        }
    }

    /// <summary>Skips comments; false when the input ends first.</summary>
    public static bool MoveToContent(this JsonReader reader)
    {
        JsonToken token = reader.TokenType;
        while (token == JsonToken.None || token == JsonToken.Comment)
        {
            if (!reader.Read())
            {
                return false;
            }
            token = reader.TokenType;
        }
        return true;
    }

    public static async Task<bool> MoveToContentAsync(this JsonReader reader, CancellationToken cancellationToken)
    {
        JsonToken token = reader.TokenType;
        while (token == JsonToken.None || token == JsonToken.Comment)
        {
            if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                return false;
            }
            token = reader.TokenType;
        }
        return true;
    }
}

/// <summary>A reading error with the reader's position.</summary>
internal static class ReaderException
{
    public static JsonReaderException Create(JsonReader reader, string message)
    {
        return Create(reader, message, null);
    }

    public static JsonReaderException Create(JsonReader reader, string message, Exception innerException)
    {
        IJsonLineInfo lineInfo = reader as IJsonLineInfo;
        bool hasLine = lineInfo != null && lineInfo.HasLineInfo();
        return new JsonReaderException(message, reader.Path, hasLine ? lineInfo.LineNumber : 0, hasLine ? lineInfo.LinePosition : 0, innerException);
    }
}

/// <summary>Json.NET's internal factory of a serialization error with the reader's path, as the files call it.</summary>
internal static class JsonSerializationExceptionFactory
{
    extension(JsonSerializationException)
    {
        public static JsonSerializationException Create(JsonReader reader, string message)
        {
            return JsonSerializationException.Create(reader, message, null);
        }

        public static JsonSerializationException Create(JsonReader reader, string message, Exception innerException)
        {
            return new JsonSerializationException(message + " Path '" + reader.Path + "'.", innerException);
        }
    }
}

/// <summary>A text writer whose character buffer the escaping code borrows.</summary>
internal sealed class BufferedJsonTextWriter : JsonTextWriter
{
    private char[] buffer;

    public BufferedJsonTextWriter(TextWriter textWriter) : base(textWriter)
    {
    }

    public void SetFormatting(Formatting formatting)
    {
        Formatting = formatting;
    }

    /// <summary>A buffer of at least the given length, keeping its first copyTo characters.</summary>
    public char[] EnsureWriteBuffer(int length, int copyTo)
    {
        if (buffer == null || buffer.Length < length)
        {
            char[] newBuffer = new char[length];
            if (buffer != null && copyTo > 0)
            {
                Array.Copy(buffer, newBuffer, copyTo);
            }
            buffer = newBuffer;
        }
        return buffer;
    }
}
