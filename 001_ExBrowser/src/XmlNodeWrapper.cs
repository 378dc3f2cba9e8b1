/*
 * Adapts a System.Xml node to the IXmlNode interface. It builds the child and attribute wrapper
 * lists on first request and caches them until AppendChild clears both. Wrap picks a specialised
 * wrapper for elements, declarations and document types, and uses this class for every other node
 * type, including attributes. Parent lookup uses an attribute's OwnerElement, because in
 * System.Xml an attribute's ParentNode is null.
 */
using System.Collections.Generic;
using System.Xml;

internal class XmlNodeWrapper : IXmlNode
{
    private readonly XmlNode _node;
    /// <summary>
    /// Null means the list has not been built yet; once built, later calls reuse it.
    /// </summary>
    private List<IXmlNode> _childNodes;
    private List<IXmlNode> _attributes;

    public XmlNodeWrapper(XmlNode node)
    {
        this._node = node;
    }

    public object GetNative()
    {
        return this._node;
    }

    public XmlNodeType GetNodeType()
    {
        return this._node.NodeType;
    }

    public virtual string GetLocalName()
    {
        return this._node.LocalName;
    }

    public List<IXmlNode> GetChildren()
    {
        if (this._childNodes == null)
        {
            if (!this._node.HasChildNodes)
            {
                // Childless nodes share XmlNodeConverter.EmptyChildNodes instead of getting their
                // own list, so adding to that list would affect every such node.
                this._childNodes = XmlNodeConverter.EmptyChildNodes;
            }
            else
            {
                // The list is sized to the child count and filled in document order, with each
                // child wrapped by its node type.
                this._childNodes = new List<IXmlNode>(this._node.ChildNodes.Count);
                foreach (XmlNode childNode in this._node.ChildNodes)
                {
                    this._childNodes.Add(Wrap(childNode));
                }
            }
        }
        return this._childNodes;
    }

    protected virtual bool HasChildren()
    {
        return this._node.HasChildNodes;
    }

    internal static IXmlNode Wrap(XmlNode node)
    {
        switch (node.NodeType)
        {
            case XmlNodeType.Element:
                return new XmlElementWrapper((XmlElement)node);
            case XmlNodeType.XmlDeclaration:
                return new XmlDeclarationWrapper((XmlDeclaration)node);
            case XmlNodeType.DocumentType:
                return new XmlDocTypeWrapper((XmlDocumentType)node);
            default:
                return new XmlNodeWrapper(node);
        }
    }

    public List<IXmlNode> GetAttributes()
    {
        if (this._attributes == null)
        {
            if (!HasAttributes())
            {
                // Nodes without attributes share the same empty list as the childless case.
                this._attributes = XmlNodeConverter.EmptyChildNodes;
            }
            else
            {
                this._attributes = new List<IXmlNode>(this._node.Attributes.Count);
                foreach (XmlAttribute attribute in this._node.Attributes)
                {
                    // Each XmlAttribute falls through to the default case of Wrap and becomes a
                    // plain XmlNodeWrapper.
                    this._attributes.Add(Wrap(attribute));
                }
            }
        }
        return this._attributes;
    }

    private bool HasAttributes()
    {
        XmlElement element = this._node as XmlElement;
        if (element != null)
        {
            return element.HasAttributes;
        }
        // When Attributes is null, the lifted comparison null > 0 is false, so such nodes report
        // no attributes.
        return this._node.Attributes?.Count > 0;
    }

    public IXmlNode GetParent()
    {
        XmlAttribute attribute = this._node as XmlAttribute;
        XmlNode parent = attribute != null ? attribute.OwnerElement : this._node.ParentNode;
        if (parent == null)
        {
            return null;
        }
        // A new wrapper is made on every call, so the parent's cached lists are not carried over
        // between calls.
        return Wrap(parent);
    }

    public string GetValue()
    {
        return this._node.Value;
    }

    public void SetValue(string value)
    {
        this._node.Value = value;
    }

    public IXmlNode AppendChild(IXmlNode newChild)
    {
        // The cast throws InvalidCastException when newChild is not an XmlNodeWrapper.
        XmlNodeWrapper wrapper = (XmlNodeWrapper)newChild;
        this._node.AppendChild(wrapper._node);
        // Both caches are cleared so that the next GetChildren or GetAttributes call rebuilds them
        // from the live node.
        this._childNodes = null;
        this._attributes = null;
        // Returns the argument itself, not a new wrapper.
        return newChild;
    }

    public string GetNamespaceUri()
    {
        return this._node.NamespaceURI;
    }
}
