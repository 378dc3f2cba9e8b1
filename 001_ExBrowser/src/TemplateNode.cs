// ReSharper disable once CheckNamespace
internal abstract class TemplateNode
{
    /// <summary>
    /// Reader that owns this node. Its Source text is sliced for the value, and its lists receive
    /// the node during construction.
    /// </summary>
    internal TemplateReader source;
    /// <summary>
    /// Cached text, filled lazily from the source by GetValue or replaced through SetValue.
    /// </summary>
    private string value;
    internal int startIndex;
    internal int length;
    private int state;
    internal int depth;
    internal NodeKind kind;
    internal int line;
    internal int column;

    /// <summary>
    /// The node registers itself with the reader: Open nodes also go to Elements, Close nodes to
    /// Pending, and every node goes to Nodes in creation order.
    /// </summary>
    internal TemplateNode(TemplateReader reader, NodeKind nodeKind)
    {
        source = reader;
        kind = nodeKind;
        if (nodeKind == NodeKind.Open)
        {
            source.Elements.Add(this);
        }
        else if (nodeKind == NodeKind.Close)
        {
            source.Pending.Add(this);
        }
        source.Nodes.Add(this);
    }

    public string GetValue()
    {
        if (value == null)
        {
            value = source.Source.Substring(startIndex, length);
        }
        return value;
    }

    internal void SetValue(string text)
    {
        value = text;
    }

    public NodeKind GetKind()
    {
        return kind;
    }

    public int GetState()
    {
        return state;
    }

    internal void SetState(int newState)
    {
        state = newState;
    }

    public int GetDepth()
    {
        return depth;
    }

    public int GetStartIndex()
    {
        return startIndex;
    }
}
