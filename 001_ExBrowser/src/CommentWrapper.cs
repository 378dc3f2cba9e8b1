/*
 * Adapts an XComment to the XNodeBase node interface, so the comment's text can be read and
 * replaced and its parent reached as another wrapped node.
 */
using System.Xml.Linq;

internal sealed class CommentWrapper : XNodeBase
{
    private XComment Comment()
    {
        return (XComment)base.GetWrappedNode();
    }

    public CommentWrapper(XComment comment) : base(comment)
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override string GetValue()
    {
        return this.Comment().Value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValue(string value)
    {
        this.Comment().Value = value;
    }

    /// <summary>
    /// XComment.Parent is the containing XElement, so a comment at document level or one outside
    /// any tree returns null here instead of a wrapper.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public override IXmlNode GetParent()
    {
        if (this.Comment().Parent != null)
        {
            return XmlNodeConverter.WrapNode(this.Comment().Parent);
        }

        return null;
    }
}
