/*
 * Loads template text from a path, stream, TextReader or string into Source, then splits it into
 * node cursors by scanning for the start and end delimiters. Parse runs a two-state scanner: spans
 * outside the delimiters become TagNode cursors, and each delimited span, delimiters included,
 * becomes a TextNode. Every node is stamped with its line, column, start index and length. ToText
 * walks Nodes, writing each Text node's text and a numbered placeholder for each Tag node. The
 * delimiters are read only while Parse runs, so they must be set before Load.
 */
using System;
using System.IO;
using System.Text;

internal sealed partial class TemplateReader
{
    private int _currentChar;
    internal NodeCollection Elements;
    private TemplateNode _currentNode;
    internal NodeCollection Nodes;
    private int _position;
    private int _line;
    private int _column;
    private ParseState _state;
    private Encoding _encoding;
    internal string Source;
    internal NodeCollection Pending;
    /// <summary>
    /// Changing these after Load does not touch the nodes already parsed; they are read only during
    /// Parse.
    /// </summary>
    public string EndDelimiter = ResourceStringLoader.ResolveString(2017547572);
    public string StartDelimiter = ResourceStringLoader.ResolveString(2017547581);
    public string ItemSuffix = ResourceStringLoader.ResolveString(2017516807);
    public string ItemPrefix = ResourceStringLoader.ResolveString(2017547558);
    private string _itemFormat = ResourceStringLoader.ResolveString(2017547548);

    public TemplateReader()
    {
        Elements = new NodeCollection(this);
        Pending = new NodeCollection(this);
        Nodes = new NodeCollection(this);
    }

    /// <summary>
    /// Only Tag nodes advance index, so for nodes Text, Tag, Text, Tag the two placeholders are
    /// formatted with 0 and 1. Each piece is followed by the same resolved resource string, and
    /// nodes of any other kind add nothing.
    /// </summary>
    public string ToText()
    {
        string text = string.Empty;
        int index = 0;
        foreach (TemplateNode node in Nodes)
        {
            switch (node.GetKind())
            {
                case NodeKind.Text:
                    text = text + ((TextNode)node).GetText() + ResourceStringLoader.ResolveString(2017521335);
                    break;
                case NodeKind.Tag:
                    text = text + ItemPrefix + string.Format(_itemFormat, index) + ResourceStringLoader.ResolveString(2017521335);
                    index++;
                    break;
            }
        }
        return text;
    }

    public NodeCollection GetElements()
    {
        return Elements;
    }

    public NodeCollection GetNodes()
    {
        return Nodes;
    }

    public Encoding GetEncoding()
    {
        return _encoding;
    }

    public NodeCollection GetPending()
    {
        return Pending;
    }

    public TextNode CreateText()
    {
        return (TextNode)CreateCursor(NodeKind.Text);
    }

    public TagNode CreateTag()
    {
        return (TagNode)CreateCursor(NodeKind.Tag);
    }

    /// <summary>
    /// Each overload wraps its source in a StreamReader, and Load(TextReader) disposes
    /// StreamReaders, so a passed Stream is closed once loading ends.
    /// </summary>
    public void Load(Stream stream)
    {
        Load(new StreamReader(stream));
    }

    public void Load(Stream stream, bool detectEncodingFromByteOrderMarks)
    {
        Load(new StreamReader(stream, detectEncodingFromByteOrderMarks));
    }

    public void Load(Stream stream, Encoding encoding)
    {
        Load(new StreamReader(stream, encoding));
    }

    public void Load(Stream stream, Encoding encoding, bool detectEncodingFromByteOrderMarks)
    {
        Load(new StreamReader(stream, encoding, detectEncodingFromByteOrderMarks));
    }

    public void Load(Stream stream, Encoding encoding, bool detectEncodingFromByteOrderMarks, int bufferSize)
    {
        Load(new StreamReader(stream, encoding, detectEncodingFromByteOrderMarks, bufferSize));
    }

    public void Load(string path)
    {
        Load(new StreamReader(path));
    }

    public void Load(string path, bool detectEncodingFromByteOrderMarks)
    {
        Load(new StreamReader(path, detectEncodingFromByteOrderMarks));
    }

    public void Load(string path, Encoding encoding)
    {
        Load(new StreamReader(path, encoding));
    }

    public void Load(string path, Encoding encoding, bool detectEncodingFromByteOrderMarks)
    {
        Load(new StreamReader(path, encoding, detectEncodingFromByteOrderMarks));
    }

    public void Load(string path, Encoding encoding, bool detectEncodingFromByteOrderMarks, int bufferSize)
    {
        Load(new StreamReader(path, encoding, detectEncodingFromByteOrderMarks, bufferSize));
    }

    /// <summary>
    /// Elements, Pending and Nodes are reset before reading. _encoding is updated only for
    /// StreamReader input, so LoadString keeps the encoding from the previous load.
    /// </summary>
    public void Load(TextReader reader)
    {
        Elements.ClearItems();
        Pending.ClearItems();
        Nodes.ClearItems();
        // A using block accepts a null variable, so only StreamReaders are disposed; other
        // readers, such as the StringReader from LoadString, are read through reader and left
        // open.
        using (StreamReader streamReader = reader as StreamReader)
        {
            if (streamReader != null)
            {
                _encoding = streamReader.CurrentEncoding;
            }
            Source = reader.ReadToEnd();
        }
        Parse();
    }

    public void LoadString(string text)
    {
        Load(new StringReader(text));
    }

    public void Save(Stream stream)
    {
        StreamWriter writer = new StreamWriter(stream, GetEffectiveEncoding());
        Save(writer);
    }

    public void Save(Stream stream, Encoding encoding)
    {
        StreamWriter writer = new StreamWriter(stream, encoding);
        Save(writer);
    }

    public void Save(string path)
    {
        using (StreamWriter writer = new StreamWriter(path, false, GetEffectiveEncoding()))
        {
            Save(writer);
        }
    }

    public void Save(string path, Encoding encoding)
    {
        using (StreamWriter writer = new StreamWriter(path, false, encoding))
        {
            Save(writer);
        }
    }

    public void Save(StreamWriter writer)
    {
        Save((TextWriter)writer);
    }

    public void Save(TextWriter writer)
    {
        writer.Flush();
    }

    internal TemplateNode CreateCursor(NodeKind kind)
    {
        switch (kind)
        {
            case NodeKind.Text:
                return new TextNode(this);
            case NodeKind.Tag:
                return new TagNode(this);
        }
        throw new NotSupportedException();
    }

    /// <summary>
    /// Falls back to UTF-8 when nothing has been loaded through a StreamReader.
    /// </summary>
    internal Encoding GetEffectiveEncoding()
    {
        if (_encoding != null)
        {
            return _encoding;
        }
        return Encoding.UTF8;
    }

    /// <summary>
    /// After this call, _position is one past the index of _currentChar, which is why Parse
    /// subtracts one when it slices Source. Only a line feed starts a new line; a carriage return
    /// counts as an ordinary column.
    /// </summary>
    private void TrackPosition()
    {
        _position++;
        if (_currentChar == 10)
        {
            _column = 1;
            _line++;
            return;
        }
        _column++;
    }

    private void Parse()
    {
        _state = ParseState.Outside;
        _position = 0;
        // Text before the first start delimiter goes into a Tag node, and the scanner begins
        // outside any delimiters.
        _currentNode = CreateCursor(NodeKind.Tag);
        while (_position < Source.Length)
        {
            _currentChar = Source[_position];
            TrackPosition();
            switch (_state)
            {
                case ParseState.Outside:
                    // Example: with a two-character start delimiter at index 3 of a 10-character
                    // Source, this check runs when _position is 4, compares Substring(3, 2) and
                    // passes because 4 + 2 < 10. The bound means a start delimiter followed by
                    // fewer than two characters stays part of the outside text.
                    if (_position + StartDelimiter.Length < Source.Length
                        && Source.Substring(_position - 1, StartDelimiter.Length) == StartDelimiter)
                    {
                        _state = ParseState.Inside;
                        // The outside node ends just before the delimiter; in the example, its
                        // length is 3 minus its startIndex.
                        _currentNode.length = _position - 1 - _currentNode.startIndex;
                        _currentNode = CreateCursor(NodeKind.Text);
                        // BeginNode sets startIndex to _position - 1, the delimiter's first
                        // character, so the start delimiter belongs to the new Text node.
                        BeginNode();
                    }
                    break;
                case ParseState.Inside:
                    // The end delimiter may close the text.
                    if (_position - 1 + EndDelimiter.Length <= Source.Length
                        && Source.Substring(_position - 1, EndDelimiter.Length) == EndDelimiter)
                    {
                        _state = ParseState.Outside;
                        // The length includes the end delimiter. A Text node starting at 3 whose
                        // two-character end delimiter begins at index 8 (_position 9) gets 9 - 1 +
                        // 2 - 3 = 7, covering indices 3 to 9.
                        _currentNode.length = _position - 1 + EndDelimiter.Length - _currentNode.startIndex;
                        // Skips past the end delimiter so it is not scanned again, and BeginNode
                        // starts the outside node just after it. _column is advanced by hand
                        // because TrackPosition does not run for skipped characters, which
                        // assumes the delimiter holds no line feed. Both then step back one, so
                        // the loop reads that first character and a start delimiter there is found.
                        _position += EndDelimiter.Length;
                        _column += EndDelimiter.Length;
                        _currentNode = CreateCursor(NodeKind.Tag);
                        BeginNode();
                        _position--;
                        _column--;
                    }
                    break;
            }
        }
        // The loop stops with _position equal to Source.Length, so the last open node, of either
        // kind, runs to the end of Source.
        _currentNode.length = _position - _currentNode.startIndex;
    }

    /// <summary>
    /// Stamps the current node with the running line and column and starts it at the character just
    /// consumed, with zero length until the scanner closes it.
    /// </summary>
    private void BeginNode()
    {
        _currentNode.line = _line;
        _currentNode.column = _column;
        _currentNode.startIndex = _position - 1;
        _currentNode.length = 0;
    }
}
