/*
 * Defines an exception that carries a separate detail string alongside its message; the static
 * factories format the message through MessageFormatter and keep the resource name as the detail.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class ResourceException : FormattedException
{
    private readonly string detail;

    public ResourceException()
    {
    }

    public ResourceException(string message) : base(message)
    {
    }

    public ResourceException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public ResourceException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public ResourceException(string message, string detail, Exception innerException) : base(message, innerException)
    {
        this.detail = detail;
    }

    /// <summary>
    /// Returns null for instances built by the first four constructors, since only the
    /// three-argument constructor sets detail.
    /// </summary>
    public string GetDetail()
    {
        return detail;
    }

    internal static ResourceException Create(JsonWriter writer, string description, Exception innerException)
    {
        // The writer's current Path serves as the resource name.
        return Create(writer.Path, description, innerException);
    }

    internal static ResourceException Create(string resourceName, string description, Exception innerException)
    {
        // Message gets the formatted text, while detail keeps the unformatted resource name.
        description = MessageFormatter.FormatMessage(null, resourceName, description);
        return new ResourceException(description, resourceName, innerException);
    }
}
