using System.Xml;

internal sealed class XmlElementWrapper : XmlNodeWrapper, IXmlElement, IXmlNode
{
	private readonly XmlElement _element;

	public XmlElementWrapper(XmlElement element) : base(element)
	{
		_element = element;
	}

	public void AddAttribute(IXmlNode attribute)
	{
		XmlNodeWrapper wrapper = (XmlNodeWrapper)attribute;
		// The argument must wrap an XmlAttribute, otherwise the casts throw.
		// XmlElement.SetAttributeNode replaces an existing attribute of the same name.
		_element.SetAttributeNode((XmlAttribute)wrapper.GetNative());
	}

	public string GetPrefix(string namespaceUri)
	{
		return _element.GetPrefixOfNamespace(namespaceUri);
	}

	public bool IsEmpty()
	{
		return _element.IsEmpty;
	}
}
