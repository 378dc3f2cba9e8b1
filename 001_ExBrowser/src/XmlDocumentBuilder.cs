/*
 * Adapts an XDocument to the generic XML node interfaces and serves as the factory that wraps new
 * LINQ to XML nodes in those adapters. XDocument keeps its declaration in a property, not in its
 * child list. So the overrides make the declaration appear as the first child when reading, and
 * they route an appended declaration node into that property when writing.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

internal sealed class XmlDocumentBuilder : XmlNodeConverter, IXmlDocumentFactory, IXmlNode
{
    public XmlDocumentBuilder(XDocument document)
        : base(document)
    {
    }

    private XDocument GetDocument()
    {
        return (XDocument)GetWrappedNode();
    }

    public override List<IXmlNode> GetNodesWithDeclaration()
    {
        List<IXmlNode> createContent = base.GetNodesWithDeclaration();
        if (GetDocument().Declaration != null)
        {
            // Prepends the declaration only when the base list does not already start with one, so
            // it never appears twice.
            if (createContent.Count == 0 || createContent[0].GetNodeType() != XmlNodeType.XmlDeclaration)
            {
                createContent.Insert(0, new XmlDeclarationNode(GetDocument().Declaration));
            }
        }

        return createContent;
    }

    protected override bool HasChildNodes()
    {
        if (base.HasChildNodes())
        {
            return true;
        }

        // A document that holds only a declaration still counts as having children, which matches
        // the list GetNodesWithDeclaration returns.
        return GetDocument().Declaration != null;
    }

    public IXmlNode CreateComment(string comment)
    {
        return new XNodeBase(new XComment(comment));
    }

    public IXmlNode CreateTextNode(string text)
    {
        return new XNodeBase(new XText(text));
    }

    public IXmlNode CreateCData(string data)
    {
        return new XNodeBase(new XCData(data));
    }

    /// <summary>
    /// Both this and CreateEscapedText produce the same plain XText as CreateTextNode.
    /// </summary>
    public IXmlNode CreateSignificantWhitespaceNode(string text)
    {
        return new XNodeBase(new XText(text));
    }

    public IXmlNode CreateEscapedText(string text)
    {
        return new XNodeBase(new XText(text));
    }

    public IXmlNode CreateDeclaration(string version, string encoding, string standalone)
    {
        return new XmlDeclarationNode(new XDeclaration(version, encoding, standalone));
    }

    public IXmlNode CreateDocumentTypeNode(string name, string publicIdentifier, string systemIdentifier, string internalSubset)
    {
        return new XmlDocTypeNode(new XDocumentType(name, publicIdentifier, systemIdentifier, internalSubset));
    }

    public IXmlNode CreateProcessingInstruction(string target, string data)
    {
        return new XmlProcessingInstructionNode(new XProcessingInstruction(target, data));
    }

    public IXmlElement CreateElement(string localName)
    {
        return new XmlElementNode(new XElement(localName));
    }

    public IXmlElement CreateElement(string qualifiedName, string namespaceUri)
    {
        // The XName combines GetLocalName's result with the namespace URI; an XName carries no
        // prefix.
        return new XmlElementNode(new XElement(XName.Get(ArgumentHelper.GetLocalName(qualifiedName), namespaceUri)));
    }

    public IXmlNode CreateAttribute(string localName, string value)
    {
        return new XmlAttributeNode(new XAttribute(localName, value));
    }

    public IXmlNode CreateAttribute(string qualifiedName, string namespaceUri, string value)
    {
        return new XmlAttributeNode(new XAttribute(XName.Get(ArgumentHelper.GetLocalName(qualifiedName), namespaceUri), value));
    }

    public IXmlElement GetRootElement()
    {
        // Returns null for a document without a root; otherwise it returns a fresh wrapper around
        // the same root on each call.
        if (GetDocument().Root == null)
        {
            return null;
        }

        return new XmlElementNode(GetDocument().Root);
    }

    public override IXmlNode AppendNode(IXmlNode node)
    {
        XmlDeclarationNode en;
        // A declaration replaces XDocument.Declaration, overwriting any earlier one, and is
        // returned itself rather than being added as a child.
        if ((en = (node as XmlDeclarationNode)) != null)
        {
            GetDocument().Declaration = en.GetDeclaration();
            return en;
        }

        return base.AppendNode(node);
    }
}
