// Stand-in for Json.NET's internal wrappers of LINQ-to-XML and DOM nodes (the ones NuGet's
// Newtonsoft.Json keeps internal), which 001_ExBrowser's XML wrapper files extend or create under
// other names. Only the members those files use.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

/// <summary>A LINQ-to-XML object as an XML node.</summary>
internal class XNodeBase : IXmlNode
{
    private readonly XObject node;

    public XNodeBase(XObject node)
    {
        this.node = node;
    }

    public object GetWrappedNode()
    {
        return node;
    }

    public virtual XmlNodeType GetNodeType()
    {
        return node == null ? XmlNodeType.None : node.NodeType;
    }

    public virtual string GetValue()
    {
        return null;
    }

    public virtual void SetValue(string value)
    {
        throw new System.InvalidOperationException("This node has no value to set");
    }

    public virtual IXmlNode GetParent()
    {
        return node == null || node.Parent == null ? null : XmlNodeConverter.WrapNode(node.Parent);
    }
}

/// <summary>A LINQ-to-XML container (document or element) as an XML node with children.</summary>
internal class XmlNodeConverter : XNodeBase
{
    public static readonly List<IXmlNode> EmptyChildNodes = new List<IXmlNode>();

    public XmlNodeConverter(XContainer container) : base(container)
    {
    }

    private XContainer Container()
    {
        return (XContainer)GetWrappedNode();
    }

    public static IXmlNode WrapNode(XObject node)
    {
        switch (node)
        {
            case XDocument document: return new XmlDocumentBuilder(document);
            case XElement element: return new XmlElementNode(element);
            case XComment comment: return new CommentWrapper(comment);
            case XText text: return new XTextNodeWrapper(text);
            case XProcessingInstruction instruction: return new XmlProcessingInstructionNode(instruction);
            case XDocumentType documentType: return new XmlDocTypeNode(documentType);
            case XAttribute attribute: return new XmlAttributeNode(attribute);
            default: return new XNodeBase(node);
        }
    }

    public virtual List<IXmlNode> GetNodesWithDeclaration()
    {
        List<IXmlNode> nodes = new List<IXmlNode>();
        foreach (XNode child in Container().Nodes())
        {
            nodes.Add(WrapNode(child));
        }
        return nodes;
    }

    protected virtual bool HasChildNodes()
    {
        return Container().FirstNode != null;
    }

    public virtual IXmlNode AppendNode(IXmlNode node)
    {
        Container().Add(((XNodeBase)node).GetWrappedNode());
        return node;
    }
}

internal sealed class XmlElementNode : XmlNodeConverter, IXmlElement
{
    public XmlElementNode(XElement element) : base(element)
    {
    }
}

internal sealed class XmlAttributeNode : XNodeBase
{
    public XmlAttributeNode(XAttribute attribute) : base(attribute)
    {
    }

    public override string GetValue()
    {
        return ((XAttribute)GetWrappedNode()).Value;
    }
}

internal sealed class XmlProcessingInstructionNode : XNodeBase
{
    public XmlProcessingInstructionNode(XProcessingInstruction instruction) : base(instruction)
    {
    }

    public override string GetValue()
    {
        return ((XProcessingInstruction)GetWrappedNode()).Data;
    }
}

internal sealed class XmlDocTypeNode : XNodeBase
{
    public XmlDocTypeNode(XDocumentType documentType) : base(documentType)
    {
    }
}

/// <summary>An XML declaration, which LINQ to XML keeps outside the node tree.</summary>
internal sealed class XmlDeclarationNode : XNodeBase
{
    private readonly XDeclaration declaration;

    public XmlDeclarationNode(XDeclaration declaration) : base(null)
    {
        this.declaration = declaration;
    }

    public XDeclaration GetDeclaration()
    {
        return declaration;
    }

    public override XmlNodeType GetNodeType()
    {
        return XmlNodeType.XmlDeclaration;
    }
}

internal sealed class XmlDeclarationWrapper : XmlNodeWrapper
{
    public XmlDeclarationWrapper(XmlDeclaration declaration) : base(declaration)
    {
    }
}

internal sealed class XmlDocTypeWrapper : XmlNodeWrapper
{
    public XmlDocTypeWrapper(XmlDocumentType documentType) : base(documentType)
    {
    }
}

internal static class ArgumentHelper
{
    public static ArgumentOutOfRangeException CreateArgumentOutOfRangeException(string paramName, object actualValue, string message)
    {
        return new ArgumentOutOfRangeException(paramName, actualValue, message + " Actual value was " + actualValue + ".");
    }

    public static RegexOptions GetRegexOptions(string optionsText)
    {
        RegexOptions options = RegexOptions.None;
        foreach (char option in optionsText)
        {
            switch (option)
            {
                case 'i': options |= RegexOptions.IgnoreCase; break;
                case 'm': options |= RegexOptions.Multiline; break;
                case 's': options |= RegexOptions.Singleline; break;
                case 'x': options |= RegexOptions.ExplicitCapture; break;
            }
        }
        return options;
    }

    /// <summary>The part of a qualified name after its prefix.</summary>
    public static string GetLocalName(string qualifiedName)
    {
        int colon = qualifiedName.IndexOf(':');
        return colon == -1 ? qualifiedName : qualifiedName.Substring(colon + 1);
    }
}
