/*
 * Wraps an XText node as an IXmlNode whose value reads and writes the text directly; its parent is
 * wrapped through XmlNodeConverter.WrapNode, or is null when the text has no parent.
 */
using System.Xml.Linq;

internal sealed class XTextNodeWrapper : XNodeBase
{
  public XTextNodeWrapper(XText text)
    : base(text)
  {
  }

  private XText GetText()
  {
    return (XText) GetWrappedNode();
  }

  public override string GetValue()
  {
    return GetText().Value;
  }

  public override void SetValue(string value)
  {
    GetText().Value = value;
  }

  public override IXmlNode GetParent()
  {
    if (GetText().Parent == null)
      return null;

    return XmlNodeConverter.WrapNode(GetText().Parent);
  }
}
