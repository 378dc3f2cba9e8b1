/// <summary>
/// A text segment of a template, created by TemplateReader.CreateText; like TagNode, its text is
/// the value read from the source.
/// </summary>
internal sealed class TextNode : TemplateNode
{
    internal TextNode(TemplateReader reader) : base(reader, NodeKind.Text)
    {
    }

    public string GetText()
    {
        return this.GetValue();
    }
}
