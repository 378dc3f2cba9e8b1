/// <summary>
/// A template node of kind Tag whose text is the base node's value.
/// </summary>
internal sealed class TagNode : TemplateNode
{
    internal TagNode(TemplateReader reader) : base(reader, NodeKind.Tag)
    {
    }

    public string GetText()
    {
        return this.GetValue();
    }

    public void SetText(string value)
    {
        this.SetValue(value);
    }
}
