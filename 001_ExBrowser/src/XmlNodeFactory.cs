/*
 * Wraps an XmlDocument both as a node and as the factory for new wrapped nodes owned by that
 * document. Each Create method calls the matching XmlDocument method and wraps the result. As with
 * XmlDocument, the new nodes are not inserted anywhere, so callers must append them themselves.
 */
using System.Xml;

internal sealed class XmlNodeFactory : XmlNodeWrapper, IXmlDocumentFactory, IXmlNode
{
    /// <summary>
    /// The same document the base wrapper holds; every Create method builds on it.
    /// </summary>
    private readonly XmlDocument _document;

    public XmlNodeFactory(XmlDocument document)
        : base(document)
    {
        _document = document;
    }

    public IXmlNode CreateComment(string text)
    {
        return new XmlNodeWrapper(_document.CreateComment(text));
    }

    public IXmlNode CreateTextNode(string text)
    {
        return new XmlNodeWrapper(_document.CreateTextNode(text));
    }

    public IXmlNode CreateCData(string data)
    {
        return new XmlNodeWrapper(_document.CreateCDataSection(data));
    }

    public IXmlNode CreateWhitespace(string text)
    {
        return new XmlNodeWrapper(_document.CreateWhitespace(text));
    }

    public IXmlNode CreateSignificantWhitespace(string text)
    {
        return new XmlNodeWrapper(_document.CreateSignificantWhitespace(text));
    }

    public IXmlNode CreateXmlDeclaration(string version, string encoding, string standalone)
    {
        // XML declarations and document types get their own wrapper types, while other nodes use
        // the general XmlNodeWrapper.
        return new XmlDeclarationWrapper(_document.CreateXmlDeclaration(version, encoding, standalone));
    }

    public IXmlNode CreateDocumentType(string name, string publicId, string systemId, string internalSubset)
    {
        return new XmlDocTypeWrapper(_document.CreateDocumentType(name, publicId, systemId, null));
    }

    public IXmlNode CreateProcessingInstruction(string target, string data)
    {
        return new XmlNodeWrapper(_document.CreateProcessingInstruction(target, data));
    }

    public IXmlElement CreateElement(string elementName)
    {
        return new XmlElementWrapper(_document.CreateElement(elementName));
    }

    public IXmlElement CreateElement(string qualifiedName, string namespaceUri)
    {
        return new XmlElementWrapper(_document.CreateElement(qualifiedName, namespaceUri));
    }

    /// <summary>
    /// The attribute is created empty and its value is then set through the wrapper, so the
    /// returned attribute already holds value.
    /// </summary>
    public IXmlNode CreateAttribute(string name, string value)
    {
        XmlNodeWrapper attribute = new XmlNodeWrapper(_document.CreateAttribute(name));
        attribute.SetValue(value);
        return attribute;
    }

    public IXmlNode CreateAttribute(string qualifiedName, string namespaceUri, string value)
    {
        XmlNodeWrapper attribute = new XmlNodeWrapper(_document.CreateAttribute(qualifiedName, namespaceUri));
        attribute.SetValue(value);
        return attribute;
    }

    /// <summary>
    /// Returns null while the document has no root element, and otherwise a new wrapper on each
    /// call.
    /// </summary>
    public IXmlElement GetDocumentElement()
    {
        if (_document.DocumentElement == null)
        {
            return null;
        }
        return new XmlElementWrapper(_document.DocumentElement);
    }
}
