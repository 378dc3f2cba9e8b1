/// <summary>
/// Holds a RecordSource together with a row, column, width, title and label, all set once by the
/// internal constructor and exposed through accessor methods of the same names. Nothing here checks
/// or interprets the values.
/// </summary>
internal sealed class SourceRecord
{
    private RecordSource _source;
    private int _row;
    private int _column;
    private string _label;
    private string _title;
    private int _width;

    internal SourceRecord(RecordSource source, int row, int column, int width, string title, string label)
    {
        _source = source;
        _row = row;
        _column = column;
        _width = width;
        _title = title;
        _label = label;
    }

    public RecordSource Source()
    {
        return _source;
    }

    public int Row()
    {
        return _row;
    }

    public int Column()
    {
        return _column;
    }

    public string Label()
    {
        return _label;
    }

    public string Title()
    {
        return _title;
    }

    public int Width()
    {
        return _width;
    }
}
