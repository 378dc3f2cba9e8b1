/*
 * An exception type whose message can be composed from a source context, a detail and a base
 * message, besides the standard exception constructors.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class FormattedException : Exception {
    public FormattedException() { }

    public FormattedException(string message) : base(message) { }

    public FormattedException(string message, Exception innerException) : base(message, innerException) { }

    public FormattedException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Passes the three values to MessageFormatter.FormatMessage and builds the exception from the
    /// returned text alone, so no inner exception is attached.
    /// </summary>
    internal static FormattedException CreateFormatted(SourceContext context, string detail, string message) {
        message = MessageFormatter.FormatMessage(context, detail, message);
        return new FormattedException(message);
    }
}
