using System;
using System.Runtime.Serialization;

/// <summary>
/// Carries the fragment, line and column of the text the message refers to. Read them through the
/// getters.
/// </summary>
[Serializable]
internal sealed class SourceLocationException : FormattedException
{
    public int GetLine()
    {
        return this.line;
    }

    public int GetColumn()
    {
        return this.column;
    }

    public string GetFragment()
    {
        return this.fragment;
    }

    public SourceLocationException()
    {
    }

    public SourceLocationException(string message) : base(message)
    {
    }

    public SourceLocationException(string message, Exception inner) : base(message, inner)
    {
    }

    /// <summary>
    /// This serialization constructor sets no location, so fragment, line and column keep their
    /// defaults.
    /// </summary>
    public SourceLocationException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Only this constructor sets the location. The others leave line and column at 0 and fragment
    /// null.
    /// </summary>
    internal SourceLocationException(string message, Exception inner, string fragment, int line, int column) : base(message, inner)
    {
        this.fragment = fragment;
        this.line = line;
        this.column = column;
    }

    private readonly int line;

    private readonly int column;

    private readonly string fragment;
}
