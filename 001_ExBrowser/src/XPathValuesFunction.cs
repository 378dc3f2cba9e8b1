using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

using OpenQA.Selenium;

/// <summary>
/// Plugin function that runs a path query over the HTML passed in and returns one string per
/// matched node. Depending on the value kind, each string is the node's text, its inner markup, its
/// outer markup, or the attribute of that name.
/// </summary>
internal sealed class XPathValuesFunction : UBotPlugin.IUBotFunction {
	private readonly List<UBotPlugin.UBotParameterDefinition> parameters = new List<UBotPlugin.UBotParameterDefinition> {
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017491558), UBotPlugin.UBotType.String),
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017461698), UBotPlugin.UBotType.String),
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017461710), UBotPlugin.UBotType.String),
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017461310), UBotPlugin.UBotType.String) {
																								  Options = new List<string>(new[] { ResourceStringLoader.ResolveString(2017461267), ResourceStringLoader.ResolveString(2017461278) })
																							  }
	};
	private List<string> values;
	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017461258);
		}
	}

	public string FunctionName {
		get {
			return ResourceStringLoader.ResolveString(2017461355);
		}
	}
	public void Execute(UBotPlugin.IUBotStudio a, Dictionary<string, string> e) {
		List<string> results;
		string xpath, missingMode, valueKindLower, valueKind;
		string html = e[ResourceStringLoader.ResolveString(2017491558)];


		xpath = e[ResourceStringLoader.ResolveString(2017461698)];
		// Remove(0, 2) assumes this prefix is exactly two characters long. If the prefix string
		// changes, the count must change with it.
		if (xpath.StartsWith(ResourceStringLoader.ResolveString(2017485967))) {
			xpath = xpath.Remove(0, 2);
		}
		valueKind = e[ResourceStringLoader.ResolveString(2017461710)];
		missingMode = e[ResourceStringLoader.ResolveString(2017461310)];
		HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
		document.LoadHtml(html);
		results = new List<string>();
		try {
			foreach (HtmlAgilityPack.HtmlNode node in document.DocumentNode.SelectNodes(xpath)) {
				// Only the lowercased kind is compared with the three built-in kinds. When it is
				// used as an attribute name below, valueKind keeps its original case.
				valueKindLower = valueKind.ToLower();
				try {
					if (valueKindLower == ResourceStringLoader.ResolveString(2017485647)) {
						string text = node.InnerText;
						results.Add(text);
					} else if (valueKindLower == ResourceStringLoader.ResolveString(2017485663)) {
						string innerMarkup = node.InnerHtml;
						results.Add(innerMarkup);
					} else if (valueKindLower == ResourceStringLoader.ResolveString(2017461425)) {
						string outerMarkup = node.OuterHtml;
						results.Add(outerMarkup);
					} else {
						string attributeValue = node.Attributes[valueKind].Value;
						results.Add(attributeValue);
					}
				} catch (Exception) {
					// A node that fails yields an empty string only in this mode. In the other
					// mode it is dropped, so the list can be shorter than the number of matched
					// nodes.
					if (missingMode == ResourceStringLoader.ResolveString(2017461278)) {
						results.Add(String.Empty);
					}
				}
			}
			values = results;
		} catch (Exception) {
			results.Clear();
			values = results;
		}
	}
	public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions {
		get {
			return parameters;
		}
	}
	public object ReturnValue {
		get {
			return values;
		}
	}
	public UBotPlugin.UBotType ReturnValueType {
		get {
			return UBotPlugin.UBotType.List;
		}
	}
	public UBotPlugin.UBotVersion UBotVersion {
		get {
			return UBotPlugin.UBotVersion.Standard;
		}
	}
}
